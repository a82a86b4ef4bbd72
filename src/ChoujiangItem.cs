/*
 * Parses one lottery entry: icon key, text, reward and roll weight.
 */
using System.Xml;
using UnityEngine;

public class ChoujiangItem {
	public string icon{get;private set;}
	public string desc{get;private set;}
	public int[] gain{get;private set;}
	public int chance{get;private set;}
	public void LoadXmlNode(XmlNode node){
			icon=node.Attributes["icon"].Value;
			desc=node.Attributes["desc"].Value;
			// Reward is a comma list; a two-value "kind,amount" pair is paid by Choujiang.
			string str=node.Attributes["gain"].Value;
			string[] strs = str.Split(',');
			gain=new int[strs.Length];
			for (int i = 0; i < strs.Length; i++)
			{
				gain[i]=int.Parse(strs[i]);//"1,200"  1 钱，2 钻石
			}
			// Weight compared against the roll in Choujiang.
			chance=int.Parse(node.Attributes["chance"].Value);
	}
}
