/*
 * Redeems LevelLoader.jiangquan for prizes; each row is {cost, coins granted}. Item 1 turns
 * directly into money. Item 2 needs a phone number: Operate sends a "buyhf" POST with the user id
 * and phone, then blocks keys until ShowIdAndKey or a timeout ends the wait. ShowIdAndKey saves
 * the returned id and key in PlayerPrefs, so later picks of item 2 show them directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MallJiangquanScript : MallScript {
	
	/// <summary>
	/// Only item 1 grants coins. The other items are named by itemNamesAll at the same position.
	/// </summary>
	private int[][] itemConfigs = new int[][] { new int[]{20, 200000}, new int[]{800, 0}, new int[]{1500, 0}, new int[]{3000, 0}, new int[]{9000, 0}};

	public GameObject input = null;
	public GameObject showIdKey = null;

	public string[] itemNamesAll = new string[] {"20万金币", "30元移动话费", "50元京东卡", "100元移动话费", "300元京东卡"};

	public Text jiangquan = null;
	public InputField inputField = null;
	public Text inputText = null;

	public Text showContent = null;
	public Text showId = null;
	public Text showKey = null;

	public bool waitingForResp = false;
	public Text requestHint = null;

	public Sprite canSp = null;
	public Sprite cantSp = null;
	public Image buttonCanOrCant = null;

	// Use this for initialization
	void Start () {
	
	}

	public override int[][] GetItemRmbs() {
		return itemConfigs;
	}

	public override string GetAppendix () {
		return string.Empty;
	}

	public string GetBillingIndex(int id) {
		return itemNamesAll [id - 1];
	}

	/// <summary>
	/// Overrides the base without calling it, so the fish pool is not paused here. Each cost shows
	/// green when the balance covers it and red when it does not.
	/// </summary>
	public override void ShowMall () {
		jiangquan.text = string.Empty + LevelLoader.jiangquan;
		gameObject.SetActive (true);

		if (items == null || items.Length == 0) {
			int[][] values = GetItemRmbs();
			Transform layout = transform.FindChild("Layout");
			for (int i = 0 ; i < layout.childCount ; i ++ ) {
				Transform item = layout.GetChild (i);
				// Visibility depends on the digit after "Item" in the child's name, while texts
				// come from row i, the child's position.
				int idx = int.Parse(item.name.Substring("Item".Length, 1));
				if (idx > values.Length) {
					item.gameObject.SetActive(false);
				} else {
					item.gameObject.SetActive(true);
					item.FindChild("Value").GetComponent<Text>().text = "需要：<color=" + (LevelLoader.jiangquan >= values[i][0] ? "#7FF98A" : "red" ) + ">" + values[i][0] + "</color>";
					item.FindChild("Rmb").GetComponent<Text>().text = itemNamesAll[i];
				}
			}
			chooseItemIdx = 1;
		}

		ChoosedItem ();
	}

	public override void ChoosedItem() {
		base.ChoosedItem ();
		// Balance 500 with item 2 (cost 800) shows cantSp. Balance 800 or more shows canSp.
		if (chooseItemIdx >= 1 && chooseItemIdx <= 5) {
			if (itemConfigs [chooseItemIdx - 1] [0] <= LevelLoader.jiangquan) {
				buttonCanOrCant.sprite = canSp;
			} else {
				buttonCanOrCant.sprite = cantSp;
			}
		}
	}
	
	public override void HandlerBuy(int id) {
		//显示手机号输入面板
		if (id == 2) {
			string huafeiId = PlayerPrefs.GetString("huafei_id", string.Empty);
			string huafeiKey = PlayerPrefs.GetString("huafei_key", string.Empty);
			if(huafeiId.Length > 0 && huafeiKey.Length > 0) {
				ShowIdAndKey(huafeiId, huafeiKey);
				return;
			}
		}

		int[] values = GetItemRmbs()[id - 1];
		if(LevelLoader.jiangquan >= values[0]) {
			// Item 1 spends 20 and adds 200000 to money.
			if(id == 1) {		//ITEM1
				Umeng.GA.Buy("jq_" + id, values[1], values[0]);
				LevelLoader.jiangquan -= values[0];
				LevelLoader.money += values[1];
			} else if(id == 2) {		//ITEM2
				string huafeiId = PlayerPrefs.GetString("huafei_id", string.Empty);
				string huafeiKey = PlayerPrefs.GetString("huafei_key", string.Empty);
				if(huafeiId.Length > 0 && huafeiKey.Length > 0) {
					ShowIdAndKey(huafeiId, huafeiKey);
				} else if(!input.gameObject.activeSelf) {
					input.gameObject.SetActive(true);
					requestHint.gameObject.SetActive(false);
					inputField.ActivateInputField();
					return;
				}
			} else if(id == 3) {		//ITEM3
			} else if(id == 4) {		//ITEM4
			} else if(id == 5) {		//ITEM5
			}
			// Reached only when the balance covers the cost.
			gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
		if(waitingForResp) {
			// A tick is 100 ns, so 100000000 ticks is 10 seconds. After that the wait ends and
			// keys work again for a retry.
			if(DateTime.UtcNow.Ticks - waitingRespStartTime > 100000000) {
				waitingForResp = false;
				requestHint.text = "请求超时，【确定键】重试或者【返回键】取消";
			}
		}
	}

	/// <summary>
	/// Also ends any pending wait and swaps the phone input for the id/key display.
	/// </summary>
	public void ShowIdAndKey(string id, string key) {
		waitingForResp = false;
		PlayerPrefs.SetString("huafei_id", id);
		PlayerPrefs.SetString("huafei_key", key);
		input.gameObject.SetActive (false);
		showIdKey.gameObject.SetActive(true);
		showId.text = id;
		showKey.text = key;
	}

	/// <summary>
	/// Set when the phone request starts; Update reads it for the timeout.
	/// </summary>
	private long waitingRespStartTime = 0;
	public override void Operate(ControlPanelScript controlPanelScript, int idx, EventType type) {
		if (type != EventType.KeyDown) return;
		// Every key is ignored while a request is pending.
		if(waitingForResp) return;
		if(showIdKey.activeSelf && idx == 6) {
			showIdKey.SetActive(false);
			return;
		}

		if (input.gameObject.activeSelf && idx == 4) {
			// Only 11-character input, the sample number's length, is sent. Other lengths show a
			// hint and keep the input open.
			if (inputText.text.Length == "13000000000".Length) {
				LevelLoader.phoneNumber = inputText.text;
				LevelLoader.loader.UploadUserInfo();

				Dictionary<string, object> postData = new Dictionary<string, object>();
				postData.Add("id", LevelLoader.user_id);
				postData.Add("phone", inputText.text);

				// Set before the POST starts, so further keys are blocked until the response or
				// the timeout.
				waitingForResp = true;
				requestHint.gameObject.SetActive(true);
				requestHint.text = "正在请求数据，请稍后...";
				waitingRespStartTime = DateTime.UtcNow.Ticks;
				StartCoroutine (LevelLoader.POST ("buyhf", postData));
				return;
			} else {
				requestHint.gameObject.SetActive(true);
				requestHint.text = "请输入11位正确手机号码";
				return;
			}
		}
			// Other keys act as in MallScript, but back also hides the phone input.
			switch (idx) {
				case 6:
					input.SetActive(false);
					gameObject.SetActive(false);
					break;
				case 3:
					chooseItemIdx --;
					ChoosedItem();
					break;
				case 1:
					chooseItemIdx ++;
					ChoosedItem();
					break;
				case 4:
					//上钩
					HandlerBuy (chooseItemIdx);
					break;
			}
	}
}
