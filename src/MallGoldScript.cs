/*
 * Sells diamonds for money; each itemConfigs row is {price, diamonds}. HandlerBuy first logs an
 * analytics event. On Windows it closes the panel and passes a result string to
 * LevelLoader.loader.handlePayResult. On Android it sends a JSON order to a Java payment class
 * through the current activity. Selection and display come from MallScript.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MiniJSON;

public class MallGoldScript : MallScript {

	public const string KEY_goodId = "goodId";
	public const string KEY_goodName = "goodName";
	public const string KEY_goodFee = "goodFee";
	public const string KEY_goodCount = "goodCount";
	public const string KEY_orderId = "orderId";
	public const string KEY_extra = "extra";

	/// <summary>
	/// Row id - 1 belongs to item id 1..5; item 4 costs 98 and gives 980.
	/// </summary>
	public static int[][] itemConfigs = new int[][] { new int[]{6, 60}, new int[]{20, 200}, new int[]{30, 300}, new int[]{98, 980}, new int[]{198, 1980}};

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override string GetAppendix () {
		return "元";
	}

	public static string GetBillingIndex(int id) {
		return string.Empty + id;
	}

	public override int[][] GetItemRmbs () {
		return itemConfigs;
	}
	
	public override void HandlerBuy(int id) {
		// An analytics failure is only logged, so the purchase still goes ahead.
		try {
			Dictionary<string, string> dict = new Dictionary<string, string> ();
			dict ["state"] = "begin";
			dict ["channel"] = LevelLoader.Channel;
			Umeng.Analytics.Event ("wanna_pay" + itemConfigs [id - 1] [0], dict, 1);
		} catch(Exception e) {
			Debug.LogError ("xxxxx" + e);
		}

		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
			gameObject.SetActive (false);
			// The result string is "0,", the item id, then ",some|" and a random number between 0
			// and 1.
			LevelLoader.loader.handlePayResult ("0," + id + ",some|" + UnityEngine.Random.Range(0f, 1f));
		} else if(Application.platform == RuntimePlatform.Android) {
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
					using(AndroidJavaClass playUtility = new AndroidJavaClass("com.hfxy.paysdk.utils.PaySdkUtils")) {
						Dictionary<string, object> json = new Dictionary<string, object>();
						json.Add(KEY_goodId, id);
						// The name is the diamond count plus the diamond label, and the fee is the
						// price column; item 1 gives 60 diamonds for 6.
						json.Add(KEY_goodName, GetItemRmbs ()[id - 1][1] + "钻石");
						json.Add(KEY_goodCount, 1);
						json.Add(KEY_goodFee, itemConfigs[id - 1][0]);
						string jsonStr = Json.Serialize (json);
						Debug.Log ("jsonStr is " + jsonStr);
						// The static pay method receives the current activity and the JSON order.
						playUtility.CallStatic("pay", jo, jsonStr);
					}
				}
			}
		}
	}
}
