/*
 * Holds one level's quest goals read from an XML node: required catches per fish id, a money
 * target and a score target. An attribute that is missing or blank leaves its goal at zero, which
 * QuestsScript treats as no goal of that kind.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class QuestTarget {

    public Dictionary<string, int> fishs = new Dictionary<string, int>();
    public int money;
    public int score;

    public QuestTarget()
    {
    }

    public void LoadNode(XmlNode n)
    {
        // targetFish is a list of id,count pairs separated by ';'. For example, "12,5;7,3" yields
        // fishs {"12": 5, "7": 3}.
        string targetFish = n.Attributes["targetFish"] == null ? string.Empty : n.Attributes["targetFish"].Value.Trim();
        if (targetFish.Length > 0)
        {
            string[] entries = targetFish.Split(';');
            foreach (string entry in entries)
            {
                string[] idCount = entry.Split(',');
                try
                {
                    fishs.Add(idCount[0], int.Parse(idCount[1]));
                }
                catch (System.Exception e)
                {
                    // A bad entry is logged and skipped, and the rest still load. This covers an
                    // entry without a comma, a count that isn't a number, a repeated id
                    // (Dictionary.Add throws), and the empty entry after a trailing ';'.
                    Debug.Log(e.Message + targetFish);
                }
            }
        }

        string targetMoney = n.Attributes["targetMoney"] == null ? string.Empty : n.Attributes["targetMoney"].Value.Trim();
        if (targetMoney.Length > 0)
        {
            // Unlike the fish entries, a non-numeric money or score value is not caught, so
            // int.Parse throws out of LoadNode.
            money = int.Parse(targetMoney);
        }

        string targetScore = n.Attributes["targetScore"] == null ? string.Empty : n.Attributes["targetScore"].Value.Trim();
        if (targetScore.Length > 0)
        {
            score = int.Parse(targetScore);
        }
    }
}
