/*
 * Runs the loading screen. One coroutine loads level data through LevelLoader when none is loaded
 * yet. The other loads the Intro or Game scene asynchronously, with activation held back, as
 * chosen by flagToTarget. Update grows a bar's x scale toward progress. Once the scene load,
 * progress and bar all reach 0.8, Update activates the scene. For Game it first waits until
 * LevelLoader.isFishLoadingSucc is 3.
 */
using System;
using System.Xml.Serialization;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingHandler : MonoBehaviour {
	/// <summary>
	/// 1 targets the Game scene; 0, 2 and 3 target Intro. Other values start no load, so asyn stays
	/// null.
	/// </summary>
	public static int flagToTarget = 0;
	
	public GameObject loadingBar = null;
	Tweener tweener;
	public Vector3 scale;
	public float progress { set; get; }

	public Text loadingTips = null;

	// Use this for initialization
	void Start () {
		DOTween.Init(false, true, null);
		Application.targetFrameRate = 30;
		progress = 0;
		scale = loadingBar.transform.localScale;
		// The bar starts empty. Update grows this copy and writes it back.
		scale.x = 0;
		StartCoroutine (LoadFiles ());
		StartCoroutine (LoadScene ());
	}

	public IEnumerator LoadFiles() {
		Debug.Log ("Start logging");
		Debug.Log ("time is 7" + DateTime.UtcNow);
		if (LevelLoader.levels == null) {
			yield return LevelLoader.LoadStepDatum (this);
		} else {
			Debug.Log("time is 10" + DateTime.UtcNow);
		}
		Debug.Log ("End logging");
		Debug.Log ("time is 11" + DateTime.UtcNow);
	}

	AsyncOperation asyn = null;
	public IEnumerator LoadScene() {
		if(flagToTarget == 0 || flagToTarget == 2 || flagToTarget == 3) {
			asyn = SceneManager.LoadSceneAsync ("Intro");
			// While activation is held back, Unity stops the load's progress at 0.9, so the checks
			// in Update use 0.8.
			asyn.allowSceneActivation = false;
			yield return asyn;
		} else if(flagToTarget == 1) {
			asyn = SceneManager.LoadSceneAsync ("Game");
			asyn.allowSceneActivation = false;
			yield return asyn;
		}
	}

	// Update is called once per frame
	void Update () {
		Debug.Log (progress + "\t" + scale.x + "\t" + (asyn == null ? 0 : asyn.progress));
		float stepLength = 0.1f;
		// While fish are still loading for Game, progress rises 0.05 per frame and the bar steps
		// only 0.03. Otherwise progress follows the scene load, or rises 0.05 while asyn is null.
		if (LevelLoader.isFishLoadingSucc != 3 && flagToTarget == 1) {
			stepLength = 0.03f;
			progress += 0.05f;
		} else {
			stepLength = 0.05f;
			progress = asyn == null ? progress + 0.05f : asyn.progress;
		}

		// The bar only grows, one step per frame, and is capped at 1.
		if (scale.x < progress) {
			scale.x += stepLength;
			if (scale.x > 1f)
				scale.x = 1f;
			loadingBar.transform.localScale = scale;
		}
		
		if (asyn != null && asyn.progress >= 0.8 && progress >= 0.8 && scale.x >= 0.8) {
			if(flagToTarget == 1) {
				if(LevelLoader.isFishLoadingSucc == 3) {
					asyn.allowSceneActivation = true;
				} else {
					LevelLoader.CheckFishLoading();

					// 75 is a fixed denominator. The numerator adds the sizes of the two request
					// lists, counting a null list as 0.
					int total = 75;
					int lastRequestCount = (LevelLoader.fishFormsAsyncRquests == null ? 0 : LevelLoader.fishFormsAsyncRquests.Count) + 
							(LevelLoader.fishsAsyncRquests == null ? 0 : LevelLoader.fishsAsyncRquests.Count);
					loadingTips.text = "正在聚拢鱼群 " + lastRequestCount + "/" + total;
				}
			} else {
				asyn.allowSceneActivation = true;
			}
		}
	}
}
