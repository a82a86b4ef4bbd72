/*
 * Holds one fish type's stats, read from an XML node's attributes. LoadDatum must be called after
 * construction, because the constructor sets nothing.
 */
using System.Xml;
using UnityEngine;

public class FishDatum
{
    public FishDatum()
    {
    }
    public void LoadDatum(XmlNode node)
    {
        this.fishId = node.Attributes["id"].Value;
        this.fishName = node.Attributes["name"].Value;
        // Zero-pads the icon number to three digits, so "7" becomes "007".
        this.icon = string.Format("{0:D3}", int.Parse(node.Attributes["icon"].Value));
        // int.Parse throws on a non-numeric value, and a missing attribute makes .Value throw.
        this.money = int.Parse(node.Attributes["money"].Value);
        this.hp = int.Parse(node.Attributes["hp"].Value);
        this.score = int.Parse(node.Attributes["score"].Value);
        this.damage = int.Parse(node.Attributes["damage"].Value);
        this.scale = float.Parse(node.Attributes["scale"].Value);
    }
	public float scale { get; private set; }
	public int damage { get; private set; }
	public string fishId { get; private set; }
    public string fishName { get; private set; }
    public int hp { get; private set; }
    public string icon { get; private set; }
    public int money { get; private set; }
    public int score { get; private set; }
}
