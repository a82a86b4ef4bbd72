/*
 * Base for the shop panels. Enabling a panel shows it and disabling it hides it. ShowMall pauses
 * the fish pool in uiMode 1, fills item labels from the subclass's GetItemRmbs and GetAppendix,
 * then marks the selection. Operate maps key codes to closing, moving the selection and buying.
 * Subclasses supply prices and the purchase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class MallScript : MonoBehaviour {

	public GameObject[] items = null;
	public int chooseItemIdx = 1;

	void OnEnable () {
		ShowMall ();
	}

	void OnDisable () {
		HideMall ();
	}

	// The level stays paused while the other mall is still open; its own closing resumes it.
	public void HideMall() {
		ControlPanelScript panel = LevelLoader.controlPanel;
		// uiMode 1 is the same mode in which ShowMall pauses the pool. Inside OnDisable this panel
		// already reads as inactive.
		if(panel.uiMode == 1 && !panel.mallMoneyScript.gameObject.activeSelf && !panel.mallGoldScript.gameObject.activeSelf) {
			LevelLoader.controlPanel.fishPool.Resume();
		}
	}

	public virtual void ShowMall () {
		if(LevelLoader.controlPanel.uiMode == 1) {
			LevelLoader.controlPanel.fishPool.Pause();
		}
		gameObject.SetActive (true);

		// Labels are refilled on every show while items is empty, and the selection restarts at 1.
		if (items == null || items.Length == 0) {
			int[][] values = GetItemRmbs();
			Transform layout = transform.FindChild("Layout");
			for (int i = 0 ; i < layout.childCount ; i ++ ) {
				Transform item = layout.GetChild (i);
				// A child named "ItemN" is hidden when N is larger than the row count. Its labels
				// come from row i, its position.
				int idx = int.Parse(item.name.Substring("Item".Length, 1));
				if (idx > values.Length) {
					item.gameObject.SetActive(false);
				} else {
					item.gameObject.SetActive(true);
					item.FindChild("Value").GetComponent<Text>().text = values[i][0] + GetAppendix ();
					if(this is MallMoneyScript) {
						item.FindChild("Value").GetComponent<Text>().text = "x" + values[i][0] + GetAppendix ();
						item.FindChild("Rmb").GetComponent<Text>().text = string.Empty + values[i][1];
					} else if(this is MallJiangquanScript) {
						item.FindChild("Value").GetComponent<Text>().text = "需要：" + values[i][0];
						item.FindChild("Rmb").GetComponent<Text>().text = (this as MallJiangquanScript).itemNamesAll[i];
					} else {
						item.FindChild("Rmb").GetComponent<Text>().text = string.Empty + values[i][1];
					}
				}
			}
			chooseItemIdx = 1;
		}
		
		ChoosedItem ();
	}
	
	/// <summary>
	/// Selection wraps: with 5 items, 6 becomes 1 and 0 becomes 5. The chosen item is drawn at full
	/// scale and the others at 0.8.
	/// </summary>
	public virtual void ChoosedItem() {
		if (chooseItemIdx > GetItemRmbs().Length)
			chooseItemIdx = 1;
		else if (chooseItemIdx < 1)
			chooseItemIdx = GetItemRmbs().Length;
		Transform layout = transform.FindChild("Layout");
		for (int i = 0 ; i < layout.childCount ; i ++ ) {
			Transform item = layout.GetChild (i);
			int idx = int.Parse(item.name.Substring("Item".Length, 1));
			if (idx == chooseItemIdx) {
				item.localScale = new Vector3(1.0f, 1.0f, 1);
			} else {
				item.localScale = new Vector3(0.8f, 0.8f, 1);
			}
		}
	}

	public abstract string GetAppendix();

	public abstract int[][] GetItemRmbs();

	public abstract void HandlerBuy(int id);

	/// <summary>
	/// Code 6 closes the panel, 3 and 1 move the selection back and forward, and 4 buys the
	/// selected item.
	/// </summary>
	public virtual void Operate(ControlPanelScript controlPanelScript, int idx, EventType type) {
		if (type != EventType.KeyDown) return;
		switch (idx) {
			case 6:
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
