/*
 * Shows a level picker with three slots: the level before, at and after the current choice.
 * OnEnable takes the starting choice from LevelLoader.choosedLevel and draws the slots. Operate
 * passes key-down codes to ClickInIntroLevelsChoose, which moves the choice, closes the panel, or
 * enters the level. Entering a level stores the choice in LevelLoader, sets
 * LoadingHandler.flagToTarget to 1 and loads the "Loading" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Levels : MonoBehaviour {
	private static PanelHintScript.HandleSure handleSure = null;


	/// <summary>
	/// 1-based level shown in the middle slot. The arrow codes keep it within
	/// 1..LevelLoader.GetLevelLength().
	/// </summary>
	private int choosedLevel = 1;

	public Sprite[] fishIcons = null;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//进关提示
	private void ClickInIntroLevelsChoose(ControlPanelScript controlPanelScript, int keyCode)
	{
		switch (keyCode)
		{
			// Code 3 moves back one level and stops at 1. Code 1 moves forward and stops at the
			// level count.
			case 3:
				choosedLevel --;
				if(choosedLevel < 1)
					choosedLevel = 1;
				ShowPanelLevels();
				break;
			case 1:
				choosedLevel ++;
				if (choosedLevel > LevelLoader.GetLevelLength())
					choosedLevel = LevelLoader.GetLevelLength();
				ShowPanelLevels();
				break;
			// Code 4 enters the level only if it is not above LevelLoader.level, the highest level
			// the lock check allows. Otherwise a hint dialog opens and the picker stays.
			case 4:
				if (choosedLevel > LevelLoader.level)
				{
					controlPanelScript.DoDialogHint("提示", "前置关卡还没有过关", delegate () { }, null, "确认", "取消");
				}
				else
				{
					LevelLoader.choosedLevel = choosedLevel;
					LoadingHandler.flagToTarget = 1;
					SceneManager.LoadScene ("Loading");
				}
				break;
			// Code 6 resets the control panel's chosen button to 0 and hides the picker.
			case 6:
				controlPanelScript.choosedButton = 0;
				gameObject.SetActive(false);
				break;
		}
	}

	void OnEnable () {
		choosedLevel = LevelLoader.choosedLevel;
		// A stored choice of 1001 or more falls back to LevelLoader.level.
		if (choosedLevel >= 1001)
			choosedLevel = LevelLoader.level;
		ShowPanelLevels ();
	}

	void ShowPanelLevels() {
		if (gameObject.activeSelf == false) {
			gameObject.SetActive(true);
			gameObject.GetComponent<Animation>().Play();
		}
		
		// A child named "1" gets level choosedLevel - 1, "2" gets choosedLevel, and any other
		// child gets choosedLevel + 1. With choosedLevel 3, GetLevel receives 2, 3 and 4. Only the
		// middle slot's animation loops.
		for(int i = 0; i < transform.childCount; i ++) {
			Transform levelTransform = transform.GetChild(i);
			LevelDatum currentLevel = null;
			if(levelTransform.name == "1") {
				currentLevel = LevelLoader.GetLevel(choosedLevel - 1);
				levelTransform.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Once ;
			} else if(levelTransform.name == "2") {
				levelTransform.gameObject.SetActive(true);
				currentLevel = LevelLoader.GetLevel(choosedLevel);
				Animation anim = levelTransform.gameObject.GetComponent<Animation>();
				anim.wrapMode = WrapMode.Loop;
				anim.Play();
			} else {
				currentLevel = LevelLoader.GetLevel(choosedLevel + 1);
				levelTransform.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Once ;
			}
			
			// A slot is hidden when GetLevel returns null for it.
			if(currentLevel == null) {
				levelTransform.gameObject.SetActive(false);
			} else {
				levelTransform.gameObject.SetActive(true);
				for (int j = 0; j < levelTransform.childCount; j ++) {
					Transform level = levelTransform.GetChild (j);
					if(level.name == "Level") {
						for (int k = 0 ; k < level.childCount ; k ++ ) {
							Transform levelChild = level.GetChild (k);
							if(levelChild.name == "Name") {
								levelChild.GetComponent<Text>().text = currentLevel.name;
							} else if(levelChild.name == "FishIcon") {
								// fishIcon is parsed as an int and padded to three digits, so "7"
								// looks up "007". Width is fixed at 300 and height keeps the
								// texture's ratio, so a 600x400 texture gives 300x200.
								Sprite sprite = LevelLoader.GetFishIcon(string.Format("{0:D3}", int.Parse(currentLevel.fishIcon)));
								Image levelImage = levelChild.GetComponent<Image>();
								levelImage.sprite = sprite;
								RectTransform trans = levelImage.GetComponent<RectTransform>();
								trans.sizeDelta = new Vector2(300, 300.0f / sprite.texture.width * sprite.texture.height);
							} else if(levelChild.name == "Lock") {
								// The lock shows while the slot's level number is above
								// LevelLoader.level.
								levelChild.gameObject.SetActive(LevelLoader.level < currentLevel.level);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// idx is the key code handled in ClickInIntroLevelsChoose.
	/// </summary>
	public void Operate(ControlPanelScript controlPanelScript, int idx, EventType type) {
		if (type != EventType.KeyDown) return;
		ClickInIntroLevelsChoose (controlPanelScript, idx);
	}
}
