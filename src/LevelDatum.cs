/*
 * Holds one level's settings read from an XML element. Load fills the scalar properties from
 * required attributes, has QuestTarget read its own part of the same node, and builds timeData
 * from two optional fish lists. Fixed fish entries come first, then random ones. A bad entry is
 * logged and dropped, while a bad or missing required attribute throws.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelDatum
{
    //刷新鱼的信息
    public RefreshFishTimeDatum[] timeData
    {
        get;
        internal set;
    }
    //怪物的等级
    public int level { get; set; }
    //是否是boss
    public bool isBoss { get; set; }
    //boss战持续时间
    public float maxTime { get; set; }
    //关卡名称
    public string name { get; set; }
    //背景
    public string icon { get; set; }
    //建议出击力度
    public float ap
    {
        get;
        private set;
    }
    //关卡中怪物的icon
    public string fishIcon
    {
        get;
        private set;
    }
    //任务目标
    public QuestTarget quest
    {
        get;
        private set;
    }
    //奖券刷概率
    public float jiangquanDropChance { get; internal set; }
    //奖券掉落上限
    public int maxJiangquanDropCount { get; internal set; }

    //每次奖券个数
    public int jiangquanDropTimesPerBattle
    {
        get;
        private set;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Indexing a missing attribute yields null, and .Value then throws; the Parse calls throw on
    /// malformed text, leaving the datum partly filled.
    /// </summary>
    public void Load(XmlNode mainNode)
    {
        level = int.Parse(mainNode.Attributes["id"].Value);

        isBoss = bool.Parse(mainNode.Attributes["isboss"].Value);
        maxTime = float.Parse(mainNode.Attributes["maxtime"].Value);
        name = mainNode.Attributes["name"].Value;
        icon = mainNode.Attributes["background"].Value;
        fishIcon = mainNode.Attributes["icon"].Value;
        ap = float.Parse(mainNode.Attributes["ap"].Value);

        jiangquanDropChance = float.Parse(mainNode.Attributes["JiangquanChance"].Value);
        jiangquanDropTimesPerBattle = int.Parse(mainNode.Attributes["JiangquanCountPerBattle"].Value);
        maxJiangquanDropCount = int.Parse(mainNode.Attributes["JiangquanMaxCount"].Value);

        quest = new QuestTarget();
        quest.LoadNode(mainNode);

        var fishs = new List<RefreshFishTimeDatum>();
        // Both list attributes are optional; with neither present, timeData is an empty array.
        if (mainNode.Attributes["fishs"] != null)
        {
            // Entries are separated by ';', e.g. "a;b;" yields a and b, and the empty tail is
            // skipped.
            foreach (var entry in mainNode.Attributes["fishs"].Value.Split(';'))
            {
                if (string.IsNullOrEmpty(entry.Trim()))
                {
                    continue;
                }
                // Each entry parses on its own, so one failure is logged with the level id and the
                // rest still load.
                try
                {
                    RefreshFishTimeDatum datum = new RefreshFishTimeDatum();
                    datum.LoadNormal(entry);
                    fishs.Add(datum);
                }
                catch (System.Exception e)
                {
                    Debug.Log("in " + entry + " of Level " + level);
                    Debug.LogException(e);
                }
            }
        }
        //随机鱼

        if (mainNode.Attributes["random"] != null)
        {
            // Random entries use '|' as the separator and LoadRandom instead of LoadNormal.
            foreach (var entry in mainNode.Attributes["random"].Value.Split('|'))
            {
                if (string.IsNullOrEmpty(entry.Trim()))
                {
                    continue;
                }

                try
                {
                    RefreshFishTimeDatum datum = new RefreshFishTimeDatum();
                    datum.LoadRandom(entry);
                    fishs.Add(datum);
                }
                catch (System.Exception e)
                {
                    Debug.Log("in " + entry + " of Level " + level);
                    Debug.LogException(e);
                }
            }
        }
        // The order is fixed entries, then random entries, as read.
        timeData = fishs.ToArray();
    }
}
