/*
 * Loads the game's XML data from Resources into static tables, keeps the player's money, items and
 * progress in PlayerPrefs through static properties, and posts to the game server. LoadStepDatum
 * must run first: it creates the one LevelLoader that survives scene loads and reads the tables in
 * three steps with a frame between them, in an order the later steps depend on. Fish and formation
 * prefabs load asynchronously. CheckFishLoading, also called by GetFishObj and GetYuzhen on a
 * miss, moves finished prefabs into caches with their data and sets isFishLoadingSucc to 3 once
 * none remain. The money, diamond, ticket and skill setters also refresh the in-game labels, but
 * only while controlPanel is in game mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Game data (read from Resources), the player's state (kept in PlayerPrefs) and the game server.
/// One instance, kept across scenes, receives the pay SDK's answers and runs the server requests.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Sent as the channel field in UploadUserInfo.
    /// </summary>
    public const string Channel = "hfxy";

    //新玩家的初始金币
    private const int START_MONEY = 10000;
    /// <summary>
    /// The skill count a new player starts with; like START_MONEY it is only the default returned
    /// while the key is absent.
    /// </summary>
    private const int START_SKILL1 = 3;

    /// <summary>
    /// Time limit and energy gain factors by seat index (0-based); higher seats play longer and
    /// charge faster.
    /// </summary>
    public static float[] CANNON_HP_EXTRA = new float[] { 1f, 1.2f, 1.5f, 2f };
    /// <summary>
    /// Indexed the same way as CANNON_HP_EXTRA: seat index 3 gets factor 2, twice the base rate.
    /// </summary>
    public static float[] CANNON_SP_EXTRA = new float[] { 1f, 1.2f, 1.5f, 2f };

    /// <summary>
    /// Set once by LoadSteps and kept across scenes; the coroutines of UploadUserInfo run on it.
    /// </summary>
    public static LevelLoader loader;
    /// <summary>
    /// The setters below write labels through it only when it is set and in game mode;
    /// HandleBuyHuafei reads its ticket mall.
    /// </summary>
    public static ControlPanelScript controlPanel;

    /// <summary>
    /// The game server's address, ending with '/'. Read from Resources/server.txt on first use
    /// unless already set.
    /// </summary>
    public static string serverUrl;

    /// <summary>
    /// Looked up in levelsById by nowLevel, so it may be a normal level or a room id such as 1001.
    /// </summary>
    public static int choosedLevel = 1;

    //数据
    public static List<LevelDatum> levels;
    /// <summary>
    /// Holds every level by id, rooms included, whereas levels holds only the normal ones.
    /// </summary>
    private static Dictionary<int, LevelDatum> levelsById;
    public static List<CannonDatum> cannons;
    public static Dictionary<string, FishDatum> allFishsDatumById;
    public static List<ChoujiangItem> choujiangItems;
    private static Dictionary<int, List<float[]>> paths;

    //图标
    public static Dictionary<int, Sprite> cannonIcons;
    public static Dictionary<string, Sprite> itemIcons;
    /// <summary>
    /// Cache filled by GetFishIcon; a missing sprite is stored as null too, so it is not looked up
    /// again.
    /// </summary>
    private static Dictionary<string, Sprite> fishIcons = new Dictionary<string, Sprite>();

    //鱼和鱼阵的预制体，异步加载
    public static Dictionary<string, ResourceRequest> fishsAsyncRquests;
    public static Dictionary<string, ResourceRequest> fishFormsAsyncRquests;
    /// <summary>
    /// Filled by CheckFishLoading as loads finish; the Get methods read from these.
    /// </summary>
    private static Dictionary<string, GameObject> fishObjs = new Dictionary<string, GameObject>();
    private static Dictionary<string, GameObject> yuzhens = new Dictionary<string, GameObject>();
    private static Dictionary<int, GameObject> goldEffects = new Dictionary<int, GameObject>();
    /// <summary>
    /// 0 not started, 1 loading, 3 every fish and formation prefab taken in.
    /// </summary>
    public static int isFishLoadingSucc = 0;

    #region 玩家数据

    public static int money
    {
        get { return PlayerPrefs.GetInt("Money", START_MONEY); }
        // Each setter stores the value first and then refreshes the in-game label only when InGame
        // holds; in the intro the stored value is all that changes.
        set
        {
            PlayerPrefs.SetInt("Money", value);
            if (InGame())
                controlPanel.inGameMoney.text = value + "";
        }
    }

    // The key "Diamond" is also read directly by ControlPanelScript.
    public static int diamond
    {
        get { return PlayerPrefs.GetInt("Diamond", 0); }
        set
        {
            PlayerPrefs.SetInt("Diamond", value);
            if (InGame())
                controlPanel.inGameDiamond.text = value + "";
        }
    }

    public static int jiangquan
    {
        get { return PlayerPrefs.GetInt("Jiangquan", 0); }
        set
        {
            PlayerPrefs.SetInt("Jiangquan", value);
            if (InGame())
                controlPanel.inGameJiangquan.text = "" + value;
        }
    }

    public static int skill1Count
    {
        get { return PlayerPrefs.GetInt("Skill1Count", START_SKILL1); }
        set
        {
            PlayerPrefs.SetInt("Skill1Count", value);
            if (InGame())
                controlPanel.inGameSkill1.text = value + "";
        }
    }

    //已到达的最高关卡
    public static int level
    {
        get { return PlayerPrefs.GetInt("Level", 1); }
        set { PlayerPrefs.SetInt("Level", value); }
    }

    /// <summary>
    /// 0-based seat in use. A seat that was ever in use stays unlocked, which is how a bought seat
    /// is kept.
    /// </summary>
    public static int usingCannonSeatIndex
    {
        get { return PlayerPrefs.GetInt("UsingCannonSeatIndex", 0); }
        set
        {
            // Marks the seat unlocked before selecting it: setting 2 writes CannonSeatUnlock3 = 1,
            // then UsingCannonSeatIndex = 2.
            PlayerPrefs.SetInt("CannonSeatUnlock" + (value + 1), 1);
            PlayerPrefs.SetInt("UsingCannonSeatIndex", value);
        }
    }

    //使用中的炮（1-based）
    public static int usedCannonIndex
    {
        get { return PlayerPrefs.GetInt("UsedCannonIndex", 1); }
        set { PlayerPrefs.SetInt("UsedCannonIndex", value); }
    }

    //已解锁的最高的炮（1-based）
    public static int unlockedCannonIndex
    {
        get { return PlayerPrefs.GetInt("UnlockedCannonIndex", 1); }
        set { PlayerPrefs.SetInt("UnlockedCannonIndex", value); }
    }

    public static string phoneNumber
    {
        get { return PlayerPrefs.GetString("PhoneNumber", string.Empty); }
        set { PlayerPrefs.SetString("PhoneNumber", value); }
    }

    //首次使用时生成
    public static string user_id
    {
        get
        {
            string id = PlayerPrefs.GetString("UserId", string.Empty);
            if (id.Length == 0)
            {
                // Generated once as 32 hex digits without dashes and stored, so later reads return
                // the same id.
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString("UserId", id);
            }
            return id;
        }
    }

    /// <summary>
    /// seat is 1-based; seat 1 is always unlocked.
    /// </summary>
    public static bool IsCannonSeatUnlock(int seat)
    {
        // Example: seat 3 is unlocked when usingCannonSeatIndex is 2 or CannonSeatUnlock3 is 1;
        // any seat value of 1 or less is always true.
        return seat <= 1 || usingCannonSeatIndex == seat - 1 || PlayerPrefs.GetInt("CannonSeatUnlock" + seat, 0) == 1;
    }

    /// <summary>
    /// Counts n more tickets dropped in the level, kept across plays, while its
    /// maxJiangquanDropCount allows them.
    /// </summary>
    public static bool CheckAndSetJiangquanDrop(LevelDatum level, int n)
    {
        // The count is kept per level number in its own key.
        string key = "JiangquanDrop" + level.level;
        int dropped = PlayerPrefs.GetInt(key, 0);
        // Example: with a maximum of 5 and 4 already dropped, n = 2 gives 6 > 5, so it returns
        // false and stores nothing; n = 1 stores 5 and returns true.
        if (dropped + n > level.maxJiangquanDropCount)
            return false;
        PlayerPrefs.SetInt(key, dropped + n);
        return true;
    }

    private static bool InGame()
    {
        return controlPanel != null && controlPanel.uiMode == ControlPanelScript.UI_MODE_GAME;
    }

    #endregion

    #region 数据加载

    /// <summary>
    /// Creates the loader, reads the data and icons, and starts loading the fish and formation
    /// prefabs, over a few frames.
    /// </summary>
    public static Coroutine LoadStepDatum(MonoBehaviour behaviour)
    {
        // The coroutine runs on the caller's behaviour; the returned Coroutine lets the caller
        // yield until loading is done.
        return behaviour.StartCoroutine(LoadSteps());
    }

    private static IEnumerator LoadSteps()
    {
        // The persistent object is created only on the first call; later calls reuse it but read
        // all the data again.
        if (loader == null)
        {
            GameObject go = new GameObject("LevelLoader");
            DontDestroyOnLoad(go);
            loader = go.AddComponent<LevelLoader>();
        }

        // Order matters: LoadIcons reads choujiangItems and allFishsDatumById, and
        // StartFishLoading reads the fish ids and levelsById, so these five run first. Each yield
        // puts the next step in a later frame.
        LoadFishs();
        LoadCannons();
        LoadChoujiang();
        LoadPaths();
        LoadLevels();
        yield return null;

        LoadIcons();
        yield return null;

        StartFishLoading();
        yield return null;
    }

    private static XmlDocument LoadXml(string name)
    {
        XmlDocument doc = new XmlDocument();
        // name is a Resources path such as fish, cannons or levels; the asset's text is parsed as
        // XML.
        doc.LoadXml(Resources.Load<TextAsset>(name).text);
        return doc;
    }

    private static void LoadFishs()
    {
        var fishs = new Dictionary<string, FishDatum>();
        foreach (XmlNode node in LoadXml("fish").SelectNodes("/fishs/fish"))
        {
            FishDatum datum = new FishDatum();
            datum.LoadDatum(node);
            fishs[datum.fishId] = datum;
        }
        allFishsDatumById = fishs;
    }

    private static void LoadCannons()
    {
        var list = new List<CannonDatum>();
        foreach (XmlNode node in LoadXml("cannons").SelectNodes("/cannons/cannon"))
        {
            CannonDatum datum = new CannonDatum();
            datum.LoadNode(node);
            list.Add(datum);
        }
        // Sorted by id so that GetCannonDatum can index the list by seat - 1.
        list.Sort((a, b) => a.id.CompareTo(b.id));
        cannons = list;
    }

    private static void LoadChoujiang()
    {
        var list = new List<ChoujiangItem>();
        foreach (XmlNode node in LoadXml("choujiang").SelectNodes("/items/item"))
        {
            ChoujiangItem item = new ChoujiangItem();
            item.LoadXmlNode(node);
            list.Add(item);
        }
        choujiangItems = list;
    }

    //路径点 "x,y;x,y;..."
    private static void LoadPaths()
    {
        var all = new Dictionary<int, List<float[]>>();
        foreach (XmlNode node in LoadXml("paths").SelectNodes("/paths/path"))
        {
            var points = new List<float[]>();
            foreach (string p in node.Attributes["points"].Value.Split(';'))
            {
                // Skips empty parts, such as the one after a trailing ';'.
                if (p.Trim().Length == 0)
                    continue;
                string[] xy = p.Split(',');
                // Example: "1.5,2;3,4;" gives [1.5, 2] and [3, 4].
                points.Add(new float[] { float.Parse(xy[0]), float.Parse(xy[1]) });
            }
            all[int.Parse(node.Attributes["id"].Value)] = points;
        }
        paths = all;
    }

    /// <summary>
    /// Reads the normal levels (ids below 1000, into levels in id order) and the rooms 1001 to
    /// 1003.
    /// </summary>
    public static void LoadLevels()
    {
        var normal = new List<LevelDatum>();
        var byId = new Dictionary<int, LevelDatum>();
        foreach (XmlNode node in LoadXml("levels").SelectNodes("/levels/level"))
        {
            LevelDatum datum = new LevelDatum();
            datum.Load(node);
            byId[datum.level] = datum;
            // Rooms (1000 and above) go only into byId, so they are reached through GetLevel and
            // never through levels.
            if (datum.level < 1000)
                normal.Add(datum);
        }
        normal.Sort((a, b) => a.level.CompareTo(b.level));
        levelsById = byId;
        levels = normal;
    }

    private static void LoadIcons()
    {
        // Ids seat*10+slot: 11..18, 21..28, 31..38, 41..48.
        var icons = new Dictionary<int, Sprite>();
        for (int seat = 1; seat <= 4; seat++)
        {
            for (int slot = 1; slot <= 8; slot++)
            {
                // Example: seat 2, slot 5 gives id 25, loaded from icon/cannon/25.
                int id = seat * 10 + slot;
                icons[id] = Resources.Load<Sprite>("icon/cannon/" + id);
            }
        }
        cannonIcons = icons;

        var items = new Dictionary<string, Sprite>();
        foreach (ChoujiangItem item in choujiangItems)
        {
            items[item.icon] = Resources.Load<Sprite>("icon/choujiang/" + item.icon);
        }
        itemIcons = items;

        foreach (FishDatum datum in allFishsDatumById.Values)
        {
            // Called only to fill the fish icon cache ahead of use; the result is dropped.
            GetFishIcon(datum.icon);
        }
    }

    /// <summary>
    /// Starts loading "fish/&lt;id&gt;" for every fish and "yuzhen/&lt;name&gt;" for every formation
    /// a level names.
    /// </summary>
    private static void StartFishLoading()
    {
        var fishs = new Dictionary<string, ResourceRequest>();
        foreach (string id in allFishsDatumById.Keys)
        {
            // The requests start now and complete over later frames; CheckFishLoading collects
            // them.
            fishs[id] = Resources.LoadAsync("fish/" + id);
        }

        var forms = new Dictionary<string, ResourceRequest>();
        foreach (LevelDatum datum in levelsById.Values)
        {
            foreach (RefreshFishTimeDatum wave in datum.timeData)
            {
                foreach (string name in wave.fishNames)
                {
                    // Only wave names starting with 'z' are formations; the others are fish ids
                    // already requested above. Each formation is requested once, however many
                    // waves name it.
                    if (name.Length > 0 && name[0] == 'z' && !forms.ContainsKey(name))
                        forms[name] = Resources.LoadAsync("yuzhen/" + name);
                }
            }
        }
        fishsAsyncRquests = fishs;
        fishFormsAsyncRquests = forms;
        isFishLoadingSucc = 1;
    }

    /// <summary>
    /// Takes the finished prefab loads into the tables, giving each fish (and each formation
    /// member, named by fish id) its datum.
    /// </summary>
    public static void CheckFishLoading()
    {
        if (fishsAsyncRquests == null || fishFormsAsyncRquests == null)
            return;

        // Iterates over a copy of the keys because finished entries are removed from the
        // dictionary inside the loop.
        foreach (string id in new List<string>(fishsAsyncRquests.Keys))
        {
            ResourceRequest request = fishsAsyncRquests[id];
            if (!request.isDone)
                continue;
            fishsAsyncRquests.Remove(id);
            // The prefab must carry a Fish component and its id must be in allFishsDatumById for
            // SetFishDatum to succeed.
            GameObject prefab = request.asset as GameObject;
            SetFishDatum(prefab, id);
            fishObjs[id] = prefab;
        }

        foreach (string name in new List<string>(fishFormsAsyncRquests.Keys))
        {
            ResourceRequest request = fishFormsAsyncRquests[name];
            if (!request.isDone)
                continue;
            fishFormsAsyncRquests.Remove(name);
            GameObject prefab = request.asset as GameObject;
            // Each direct child of a formation is a member whose object name is its fish id, as
            // Prefabs.Formation builds them.
            foreach (Transform member in prefab.transform)
            {
                SetFishDatum(member.gameObject, member.name);
            }
            yuzhens[name] = prefab;
        }

        // The state becomes 3 only once neither table has a request left.
        if (fishsAsyncRquests.Count == 0 && fishFormsAsyncRquests.Count == 0)
            isFishLoadingSucc = 3;
    }

    private static void SetFishDatum(GameObject obj, string fishId)
    {
        obj.GetComponent<Fish>().datum = allFishsDatumById[fishId];
    }

    #endregion

    #region 查询

    //id 不存在时返回 null
    public static LevelDatum GetLevel(int id)
    {
        // Returns null both when the id is absent and when the levels have not been loaded.
        LevelDatum datum = null;
        if (levelsById != null)
            levelsById.TryGetValue(id, out datum);
        return datum;
    }

    public static int GetLevelLength()
    {
        return levels == null ? 0 : levels.Count;
    }

    //正在玩的关卡
    public static LevelDatum nowLevel
    {
        get { return GetLevel(choosedLevel); }
    }

    //seat 1..4
    public static CannonDatum GetCannonDatum(int seat)
    {
        // seat 1 maps to cannons[0], so the list needs at least as many entries as the seats used.
        return cannons[seat - 1];
    }

    public static Sprite GetCannonIcon(int id)
    {
        Sprite icon = null;
        cannonIcons.TryGetValue(id, out icon);
        return icon;
    }

    //icon 如 "007"
    public static Sprite GetFishIcon(string icon)
    {
        Sprite sprite;
        if (!fishIcons.TryGetValue(icon, out sprite))
        {
            sprite = Resources.Load<Sprite>("icon/fish/" + icon);
            fishIcons[icon] = sprite;
        }
        return sprite;
    }

    public static Sprite GetFishIcon(int icon)
    {
        // Pads to three digits: 7 gives "007" and 12 gives "012", while 1234 stays "1234".
        return GetFishIcon(string.Format("{0:D3}", icon));
    }

    public static List<float[]> GetPathPoints(int pathId)
    {
        return paths[pathId];
    }

    public static GameObject GetFishObj(string fishId)
    {
        // On a miss, any finished loads are taken in first; the result is still null while the
        // prefab is loading.
        if (!fishObjs.ContainsKey(fishId))
            CheckFishLoading();
        GameObject obj = null;
        fishObjs.TryGetValue(fishId, out obj);
        return obj;
    }

    public static GameObject GetYuzhen(string name)
    {
        if (!yuzhens.ContainsKey(name))
            CheckFishLoading();
        GameObject obj = null;
        yuzhens.TryGetValue(name, out obj);
        return obj;
    }

    //金币特效
    public static GameObject GetGoldEffect(int id)
    {
        GameObject obj;
        // Reloads when the id is not cached or when the cached object compares equal to null, as a
        // destroyed Unity object does.
        if (!goldEffects.TryGetValue(id, out obj) || obj == null)
        {
            obj = Resources.Load<GameObject>("gold/" + id);
            goldEffects[id] = obj;
        }
        return obj;
    }

    public static bool InScreen(Vector3 position)
    {
        return Bullet.InScreen(position);
    }

    #endregion

    #region 服务器与支付

    /// <summary>
    /// Posts the fields as a form to the server address plus action. For "buyhf" the answer
    /// {"id":"…","key":"…"} spends the phone card's tickets and shows the card; no answer or an
    /// error is only logged.
    /// </summary>
    public static IEnumerator POST(string action, Dictionary<string, object> fields)
    {
        // Read once and trimmed, so a trailing newline in the file does not end up in the URL.
        if (serverUrl == null)
            serverUrl = Resources.Load<TextAsset>("server").text.Trim();

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, object> field in fields)
        {
            form.AddField(field.Key, field.Value == null ? string.Empty : field.Value.ToString());
        }
        using (WWW www = new WWW(serverUrl + action, form))
        {
            // Yielding the WWW waits for the request to finish before its error and text are read.
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("POST " + action + " failed: " + www.error);
                yield break;
            }
            Debug.Log("POST " + action + " answered: " + www.text);
            // Only the phone card purchase has its answer processed; other actions end with the
            // log.
            if (action == "buyhf")
                HandleBuyHuafei(www.text);
        }
    }

    private static void HandleBuyHuafei(string answer)
    {
        Dictionary<string, object> card = Json.Deserialize(answer) as Dictionary<string, object>;
        //话费卡是奖券商城的第2项
        jiangquan -= controlPanel.mallJiangquanScript.GetItemRmbs()[1][0];
        controlPanel.mallJiangquanScript.ShowIdAndKey(card["id"].ToString(), card["key"].ToString());
    }

    public void UploadUserInfo()
    {
        Dictionary<string, object> fields = new Dictionary<string, object>();
        fields.Add("id", user_id);
        fields.Add("phone", phoneNumber);
        fields.Add("channel", Channel);
        StartCoroutine(POST("userinfo", fields));
    }

    /// <summary>
    /// The pay SDK's answer "code,goodId,…": code 0 is paid and credits the item's diamonds.
    /// </summary>
    public void handlePayResult(string result)
    {
        Debug.Log("pay result " + result);
        string[] parts = result.Split(',');
        // Example: "0,3" adds itemConfigs[2][1] diamonds; any other first code changes nothing.
        if (int.Parse(parts[0]) == 0)
        {
            diamond += MallGoldScript.itemConfigs[int.Parse(parts[1]) - 1][1];
        }
    }

    #endregion
}
