/*
 * Exchanges diamonds for money; each row is {diamond cost, money}. With enough diamonds,
 * HandlerBuy deducts, credits and closes the panel. Otherwise it fills the shared hint dialog,
 * whose confirm opens the diamond shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class MallMoneyScript : MallScript {
	
	/// <summary>
	/// Item 3 costs 500 diamonds for 500000 money.
	/// </summary>
	private int[][] itemConfigs = new int[][] { new int[]{20, 20000}, new int[]{200, 200000}, new int[]{500, 500000}, new int[]{1500, 1500000}, new int[]{3000, 3000000}};
	private static PanelHintScript.HandleSure handleSure = null;
	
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
		return null;
	}
	
	public override void HandlerBuy(int id) {
		int[] values = GetItemRmbs()[id - 1];
		if(LevelLoader.diamond >= values[0]) {
			LevelLoader.diamond -= values[0];
			LevelLoader.money += values[1];
			Umeng.GA.Buy("money", values[1], values[0]);
			gameObject.SetActive(false);
		} else {
			// This mall stays open; confirming the hint activates MallGoldScript's panel.
			PanelHintScript hint = LevelLoader.controlPanel.hintDialog;
			hint.gameObject.SetActive(true);
			hint.title.text = "提示";
			hint.hint.text = "需要花费<color=#FF0000> " + values[0] +  "钻石 </color>，\n钻石不足，是否前往商城？";
			hint.sureText.text = "确认";
			hint.cancelText.text = "取消";
			hint.sureHandler = delegate() {
				LevelLoader.controlPanel.mallGoldScript.gameObject.SetActive(true);
			};
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
}
