/*
 * Runs the main mode menu from key events. Operate moves a cursor (x, y) over a grid, finds the
 * menu item at key y * 10 + x in itemsByXY (filled by Start), and loops that item's Animation. On
 * confirm, Operate passes the chosen index to ChoosedOne, which opens a panel or loads a battle.
 * OnEnable resets the cursor, refreshes the currency texts and unlock overlays, and on the first
 * visit shows an intro that Update counts down. While the intro or the levels page is open,
 * Operate gives keys to them instead.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 游戏主页面
/// </summary>
public class GameModChoose : MonoBehaviour {

    public GameObject[] menuItems;

    /// <summary>
    /// Only keys 1–3, 11–14 and 21–23 are set, so 24 slots reach the largest key, 23.
    /// </summary>
    private GameObject[] itemsByXY = new GameObject[24];

    //选中的索引
    private int choosed = 0;

    //坐标
    private int x = 1;
    /// <summary>
    /// y runs 0 to 2; x runs 1 to 4 on row 1 and 1 to 3 on the other rows.
    /// </summary>
    private int y = 1;

    //引用关卡页面
    public Levels scriptLevels;

    //显示话费券
    public Text zuanshi;
    public Text money;
    public Text jiangquan;

    //介绍页面
    public GameObject intro;
    //介绍时间
    private float introTime;
    public Text introLeftText;

    /// <summary>
    /// Keys: 0 and 2 change row, 1 and 3 change column, 4 confirms, 6 hides the menu; any other idx
    /// just re-highlights the current cell.
    /// </summary>
    public void Operate(ControlPanelScript controlPanelScript, int idx, EventType type)
    {
        if (type != EventType.KeyDown)
        {
            return;
        }
        //介绍页面
        if (intro.activeSelf)
        {
            // Keys are ignored until the countdown ends; after that only confirm closes the intro.
            if (introTime > 0)
            {
                return;
            }
            if (idx == 4)
            {
                intro.SetActive(false);
            }
            return;
        }
        // While the levels page is open, it alone takes the key.
        if (scriptLevels != null && scriptLevels.gameObject.activeSelf)
        {
            scriptLevels.Operate(controlPanelScript, idx, type);
            return;
        }
        int tx = x, ty = y;
        switch (idx)
        {
            case 0:
                if (y == 1 && tx == 3)
                {
                    tx++;
                }
                else
                {
                    ty++;
                }
                break;
            case 2:
                // From (4,1) key 2 steps left to (3,1); from (3,2) it goes to (4,1).
                if (y == 1 && tx == 4)
                {
                    tx--;
                }
                else
                {
                    if (y == 2 && tx == 3)
                    {
                        tx++;
                    }
                    ty--;
                }
                break;
            case 1:
                tx++;
                break;
            case 6:
                //退出游戏
                gameObject.SetActive(false);
                return;
            case 4:
                //确认
                ChoosedOne(choosed, controlPanelScript);
                return;
            case 3:
                // Moving left on row 1 skips column 3: from (4,1) the cursor lands on (2,1).
                tx--;
                if (y == 1 && tx == 3)
                {
                    tx--;
                }
                break;
            default:
                break;
        }
        // Rows wrap from 0 to 2 and back; leaving column 1 leftward lands on the row's last
        // column, 4 on row 1 and 3 elsewhere.
        if (ty < 0)
        {
            ty = 2;
        }
        if (tx < 1)
        {
            if (ty == 1)
            {
                tx = 4;
            }
            else
            {
                tx = 3;
            }
        }
        if (ty > 2)
        {
            ty = 0;
        }
        if (tx > 4 && ty == 1)
        {
            tx = 1;
        }
        // Rows 0 and 2 have no column 4: a sideways move wraps to 1 and a vertical one clamps to
        // 3, e.g. key 0 at (4,1) gives (3,2).
        if (tx > 3 && ty != 1)
        {
            if (idx == 3 || idx == 1)
            {
                tx = 1;
            }
            else
            {
                tx = 3;
            }
        }
        this.x = tx;
        this.y = ty;
        // E.g. (4,1) gives key 14, which is menuItems[1]. If no item matches, choosed keeps its
        // old value.
        int tidx = ty * 10 + tx;
        for (int i = 0; i < menuItems.Length; i++)
        {
            menuItems[i].GetComponent<Animation>().wrapMode = WrapMode.Once;
            if (menuItems[i] == itemsByXY[tidx])
            {
                choosed = i;
            }
        }

        Animation ani = menuItems[choosed].GetComponent<Animation>();
        ani.wrapMode = WrapMode.Loop;
        ani.Play();
    }

    // Use this for initialization
    void Start()
    {
        //middle1
        itemsByXY[1] = menuItems[4];
        //middle2
        itemsByXY[2] = menuItems[5];
        //middle3
        itemsByXY[3] = menuItems[6];
        //up1
        itemsByXY[11] = menuItems[0];
        //up2
        itemsByXY[12] = menuItems[3];
        //up3
        itemsByXY[13] = menuItems[2];
        //up4
        itemsByXY[14] = menuItems[1];
        //down1
        itemsByXY[21] = menuItems[7];
        //down2
        itemsByXY[22] = menuItems[8];
        //down3
        itemsByXY[23] = menuItems[9];
    }
    /// <summary>
    /// choosed indexes menuItems: 0 opens the levels page, 1–3 are battle rooms, and 4–9 open
    /// panels held by the control panel script.
    /// </summary>
    private void ChoosedOne(int choosed, ControlPanelScript script)
    {
        switch (choosed)
        {
            case 0:
                scriptLevels.gameObject.SetActive(true);
                break;
            case 1:
            case 2:
            case 3:
                // Room 1 needs seat 2, 3 or 4 unlocked, room 2 needs seat 3 or 4, and room 3 needs
                // seat 4; the level id is stored as 1000 + choosed, e.g. 1002.
                if (((choosed <= 3 && LevelLoader.IsCannonSeatUnlock(4)) || (choosed <= 2 && LevelLoader.IsCannonSeatUnlock(3)) || (choosed <= 1 && LevelLoader.IsCannonSeatUnlock(2))))
                {
                    LevelLoader.choosedLevel = 1000 + choosed;
                    LoadingHandler.flagToTarget = 1;
                    SceneManager.LoadScene("Loading");
                }
                else
                {
                    // Both arrays are indexed by choosed - 1; the confirm button opens the cannon
                    // panel preset to seat choosed + 1, the lowest seat that unlocks the room.
                    string[] multiples = new string[] { "20", "60", "100" };
                    string[] names = new string[] { "飞鹤", "龙岩", "青龙" };
                    script.DoDialogHint(
                        "开启" + multiples[choosed - 1] + "倍场",
                        "<size=30>开启" + multiples[choosed - 1] + "倍场\n需要解锁</size>:<b><size=40><color=yellow>【" + names[choosed - 1] + "】</color></size></b><size=30>炮台</size>",
                        () => { script.paotai.choosed = choosed + 1; script.paotai.gameObject.SetActive(true); },
                        () => { },
                        "前往",
                        "下次");


                }
                break;
            case 4:
                script.scriptChoujiang.gameObject.SetActive(true);
                break;
            case 5:
                script.paotai.gameObject.SetActive(true);
                break;
            case 6:
                script.panelHelp.SetActive(true);
                break;
            case 7:
                script.mallGoldScript.gameObject.SetActive(true);
                break;
            case 8:
                script.mallMoneyScript.gameObject.SetActive(true);
                break;
            case 9:
                script.mallJiangquanScript.gameObject.SetActive(true);
                break;

            default:
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // introTime goes negative after its countdown, which stops this block. The label rounds up
        // to whole seconds: 2.3 shows 3, and 0.4 shows 1.
        if (introTime >= 0)
        {
            introTime -= Time.deltaTime;
            if (introTime > 0)
            {
                introLeftText.text = "（" + (Math.Floor(introTime) + 1) + "秒后）";
            }
            else
            {
                introLeftText.text = string.Empty;
            }
        }
    }

    void OnEnable()
    {
        // Start maps (1,1) to menuItems[0], so x, y and choosed agree.
        choosed = 0;
        x = 1;
        y = 1;
        //选中项目效果
        Animation ani = menuItems[choosed].GetComponent<Animation>();
        ani.wrapMode = WrapMode.Loop;
        ani.Play();
        foreach (var item in menuItems)
        {
            if (item != null && item != menuItems[choosed])
            {
                item.GetComponent<Animation>().wrapMode = WrapMode.Once;
            }
        }

        //显示
        zuanshi.text = string.Empty + LevelLoader.diamond;
        jiangquan.text = string.Empty + LevelLoader.jiangquan;
        money.text = string.Empty + LevelLoader.money;

        // Hides the first child of room items to match ChoosedOne's rule: seat 2 frees room 1,
        // seat 3 frees rooms 1–2, and seat 4 frees rooms 1–3.
        if (LevelLoader.IsCannonSeatUnlock(2))
        {
            menuItems[1].transform.GetChild(0).gameObject.SetActive(false);
        }
        if (LevelLoader.IsCannonSeatUnlock(3))
        {
            menuItems[1].transform.GetChild(0).gameObject.SetActive(false);
            menuItems[2].transform.GetChild(0).gameObject.SetActive(false);
        }
        if (LevelLoader.IsCannonSeatUnlock(4))
        {
            menuItems[1].transform.GetChild(0).gameObject.SetActive(false);
            menuItems[2].transform.GetChild(0).gameObject.SetActive(false);
            menuItems[3].transform.GetChild(0).gameObject.SetActive(false);
        }

        //是否是第一次进入
        if (PlayerPrefs.GetInt("first_gamemod", 0) == 0)
        {
            // The flag is set before the intro is shown, so later enables skip it.
            PlayerPrefs.SetInt("first_gamemod", 1);
            intro.SetActive(true);
            introTime = 3f;
        }

    }


    /// <summary>
    /// Re-runs OnEnable, which also resets the selection to the first item.
    /// </summary>
    internal void RefreshUI()
    {
        OnEnable();
    }
}
