using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Goal of one level, read from XML. An absent attribute leaves its goal at 0 or empty, which means
/// that goal is not tracked.
/// </summary>
public class QuestTarget {

    public Dictionary<string, int> fishs = new Dictionary<string, int>();
    public int money;
    public int score;

    public QuestTarget()
    {
    }

    public void LoadNode(XmlNode n)
    {
        string f = n.Attributes["targetFish"] == null ? string.Empty : n.Attributes["targetFish"].Value.Trim();
        if (f.Length > 0)
        {
            // targetFish has the form "id,count;id,count". An entry that fails to parse, or whose
            // id repeats, is logged and skipped, and the other entries still load.
            string[] f2 = f.Split(';');
            foreach (string f3 in f2)
            {
                string[] f4 = f3.Split(',');
                try
                {
                    fishs.Add(f4[0], int.Parse(f4[1]));
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message + f);
                }
            }
        }

        string m = n.Attributes["targetMoney"] == null ? string.Empty : n.Attributes["targetMoney"].Value.Trim();
        if (m.Length > 0)
        {
            // targetMoney and targetScore are parsed without a catch, so a non-numeric value
            // throws out of LoadNode.
            money = int.Parse(m);
        }

        string mc = n.Attributes["targetScore"] == null ? string.Empty : n.Attributes["targetScore"].Value.Trim();
        if (mc.Length > 0)
        {
            score = int.Parse(mc);
        }
    }
}
