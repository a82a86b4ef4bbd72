/*
 * Holds one cannon's settings read from an XML node: id, name, icon, damage, texts, a `jiangquan`
 * count and eight cost pairs.
 */
using System;
using System.Xml;
using UnityEngine;

public class CannonDatum  {
	public int id{get;private set;}
	public string name{get;private set;}	
	public int icon{get;private set;}	
	public int damage{get;private set;}	
	public string desc{get;private set;}	
	public int jiangquan{get;private set;}	
	public string info{get;private set;}	
	public int[][] cost{get;private set;}	
	internal void LoadNode(XmlNode node)
	{
		id=int.Parse(node.Attributes["id"].Value);
		name=node.Attributes["name"].Value;
		icon=int.Parse(node.Attributes["icon"].Value);
		damage=int.Parse(node.Attributes["damage"].Value);
		desc=node.Attributes["desc"].Value;
		jiangquan = int.Parse(node.Attributes["jiangquan"].Value);
		// A literal "{/n}" marker in the attribute becomes a real line break.
		info=node.Attributes["info"].Value.Replace("{/n}","\n");
		cost=new int[8][];
		// Attributes cost1..cost8 must each be "a,b"; a missing attribute or a non-integer part
		// throws.
		for (int i = 0; i < 8; i++)
		{
			cost[i]=new int[2];
			string str = node.Attributes["cost"+(i+1)].Value;
			var strs = str.Split(',');
			cost[i][0]=int.Parse(strs[0]);
			cost[i][1]=int.Parse(strs[1]);
		}
	}
}
