/*
 * Tracks progress toward the current level's quest and shows it on screen. On enable, ShowTargets
 * loads the quest and sets up either a single money or score bar, or one row per target fish.
 * KillFish is the entry point for each catch: it feeds AddScore, AddMoney and the per-fish counts.
 * PassLevel then runs once when a goal is met, pausing the fish pool, raising the unlocked level
 * and offering the next level through a dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class QuestsScript : MonoBehaviour {
    
    public QuestTarget quest;
    public Text targetValue;
    public Text nowValue;
    public GameObject fishs;
    public GameObject progress;
    public GameObject progressBg;
    public Image bg;

    /// <summary>
    /// Working copy of the progress bar's scale. Start sets it from the bar with x at 0, and only x
    /// changes afterwards, as a 0..1 fill fraction.
    /// </summary>
    private Vector3 prog;
    /// <summary>
    /// Catches so far per target fish id. ShowTargets seeds each quest fish id with 0, and KillFish
    /// only counts ids found here, so other fish never advance the fish goal.
    /// </summary>
    private Dictionary<string, int> fishCount = new Dictionary<string, int>();
    /// <summary>
    /// Running totals of AddScore and AddMoney. ShowTargets shows only one goal, money before
    /// score, yet each adder counts toward its own goal whenever it is nonzero.
    /// </summary>
    private int count = 0;
    private int moneyCount = 0;
    /// <summary>
    /// Starts true when a level below LevelLoader.level is replayed, so PassLevel returns at once
    /// and an already cleared level never shows the completion dialog again.
    /// </summary>
    public bool passLevel = false;
    internal bool showHintPanel = false;

    public void AddScore(int score)
    {
        if (quest == null)
            return;
        // A zero target means the quest has no score goal; returning here also avoids dividing by
        // zero below.
        if (quest.score == 0)
            return;
        count += score;
        nowValue.text = count + "/" + quest.score;
        // The fraction is clamped for the bar, while the text keeps the raw total. For example,
        // count 150 against a goal of 100 shows "150/100" with a full bar.
        prog.x = (count + 0f) / quest.score;
        if (prog.x > 1f)
            prog.x = 1f;
        progress.transform.localScale = prog;

        if (count >= quest.score)
        {
            PassLevel();
        }
    }

    public void AddMoney(int money)
    {
        if (quest == null)
            return;
        if (quest.money == 0)
            return;
        moneyCount += money;
        nowValue.text = moneyCount + "/" + quest.money;
        prog.x = (moneyCount+0f) / quest.money;
        if (prog.x > 1f)
            prog.x = 1f;
        progress.transform.localScale = prog;

        if (moneyCount >= quest.money)
        {
            PassLevel();
        }
    }

    public void PassLevel()
    {
        // The flag makes PassLevel run once, even if money, score and fish goals are all met in
        // the same KillFish call.
        if (!passLevel)
        {
            passLevel = true;
        }
        else
        {
            return;
        }

        showHintPanel = true;
        LevelLoader.controlPanel.fishPool.Pause();
        // There is no next level to unlock here. Levels numbered 1001 and above only ask to return
        // through the Loading scene, and otherwise a congratulation dialog resumes the paused fish
        // pool.
        if (LevelLoader.choosedLevel >= LevelLoader.levels.Count)
        {
            if(LevelLoader.choosedLevel >= 1001)
            {
                LevelLoader.controlPanel.DoDialogHint("提示", "是否回到主界面", () =>
                {
                    LoadingHandler.flagToTarget = 3;
                    SceneManager.LoadScene("Loading");
                }, null, "确认", "取消");
            }
            else
            {
                LevelLoader.controlPanel.DoDialogHint("恭喜您", "您已经成就<color=#0017FF>捕鱼达人</color>\n已达巅峰", () =>
                {
                    LevelLoader.controlPanel.fishPool.Resume();
                }, () =>
                {

                }, "棒极了", "真棒！");
            }
            
            return;
        }

        // Only a win on the furthest reached level raises it. With level 5 and choosedLevel 5,
        // level becomes 6, while replaying level 3 leaves it at 5.
        if (LevelLoader.choosedLevel >= LevelLoader.level)
        {
            Umeng.GA.FinishLevel(string.Empty+LevelLoader.level);
            LevelLoader.level = LevelLoader.choosedLevel + 1;
        }

        LevelLoader.controlPanel.fishPool.PlayWinOrLose(true);
        LevelLoader.controlPanel.DoDialogHint("恭喜您", "任务完成，已解锁<color=#0017FF>第 " + (LevelLoader.level) + " 关</color>\n是否立即前往？", () =>
        {
            // Moves to the next level from the one being played, then loads the Loading scene with
            // flag 1.
            LevelLoader.choosedLevel++;
            LoadingHandler.flagToTarget = 1;
            SceneManager.LoadScene("Loading");
        }, () =>
        {

        }, "下一关", "继续");

        
        
    }

    public void KillFish(FishDatum fishd)
    {
        if (quest == null)
            return;
        // Score and money are added before the fish goal check. If either reaches its goal,
        // PassLevel has already run before fish are counted.
        AddScore(fishd.score);
        AddMoney(fishd.money);

        if (quest.fishs.Count == 0)
            return;

        int total = 0;
        int caught = 0;
        int idx;
        
        //找到鱼的数量
        if(fishCount.TryGetValue(fishd.fishId, out idx))
        {
            // The new count is stored before the loop, because the loop reads fishCount for every
            // target, including this one.
            idx++;
            fishCount[fishd.fishId] = idx;

            
            // Rows are named "1", "2", … in the key order ShowTargets used. i counts only keys
            // before the matching one, so with keys A, B, C a catch of B updates row "2".
            int i = 1;
            bool allFound = true;   //是否任务都完成
            foreach(string k in quest.fishs.Keys)
            {
                if(k == fishd.fishId)
                {
                    Transform row = fishs.transform.FindChild(string.Empty + i);
                    for(int j=0; j<row.transform.childCount; j++)
                    {
                        Transform child = row.transform.GetChild(j);
                        if(child.name == "Count")
                        {
                            child.GetComponent<Text>().text = idx + "/" + quest.fishs[k];
                        }
                    }
                }
                else
                {
                    i++;
                }

                //当目标鱼类型有多个时
                caught += fishCount[k];
                total += quest.fishs[k];
                // The bar shows all catches over all requirements. With A at 2 of 3 and B at 1 of
                // 2, it fills to 3/5 = 0.6, but the level passes only when every fish type reaches
                // its own count.
                if (allFound && fishCount[k] < quest.fishs[k]) allFound = false;
            }
            prog.x = (caught+0f)/total;
            if (prog.x > 1f)
                prog.x = 1f;
            progress.transform.localScale = prog;

            //判断任务鱼是否都捕获到
            if(allFound)
            {
                PassLevel();
            }
        }
    }

    void OnEnable()
    {
        ShowTargets();
    }

    public void ShowTargets()
    {
        // Levels from 1001 up show no quest panel, and quest is cleared so KillFish ignores
        // catches.
        if(LevelLoader.choosedLevel >= 1001)
        {
            quest = null;
            this.gameObject.SetActive(false);
            return;
        }
        // The quest is fetched only while quest is null, so later calls reuse the same object; a
        // level without a quest hides the panel.
        if (quest == null)
        {
            quest = LevelLoader.GetLevel(LevelLoader.choosedLevel).quest;
            if (quest == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
        }

        if(LevelLoader.choosedLevel < LevelLoader.level)
        {
            passLevel = true;
        }

        this.gameObject.SetActive(true);
        int idx;

        // Only one goal is displayed: money before score, and fish rows only when both are zero.
        if(quest.money > 0)
        {
            //显示赚取金钱的目标
            bg.enabled = true;
            targetValue.text = "目标：达到" + quest.money + "金钱";
            nowValue.text = 0 + "/" + quest.money;
            progress.SetActive(true);
            progressBg.SetActive(true);
            targetValue.gameObject.SetActive(true);
            nowValue.gameObject.SetActive(true);
            fishs.SetActive(false);
        }
        else if(quest.score > 0)
        {
            bg.enabled = true;
            targetValue.text = "目标：达到" + quest.score + "积分";
            nowValue.text = 0 + "/" + quest.score;
            progress.SetActive(true);
            progressBg.SetActive(true);
            targetValue.gameObject.SetActive(true);
            nowValue.gameObject.SetActive(true);
            fishs.SetActive(false);
        }
        else
        {
            //显示杀鱼的目标
            fishs.SetActive(true);
            targetValue.gameObject.SetActive(false);
            nowValue.gameObject.SetActive(false);
            bg.enabled = false;
            progress.SetActive(false);
            progressBg.SetActive(false);

            // Row "1" is the template; it is activated and cloned under the same parent whenever
            // the quest has more fish than there are rows.
            Transform qf1 = fishs.transform.FindChild("1");
            qf1.gameObject.SetActive(true);

            idx = 1;
            Transform qf = qf1;
            foreach (string k in quest.fishs.Keys)
            {
                qf = fishs.transform.FindChild(string.Empty + idx);
                if (qf == null)
                {
                    qf = GameObject.Instantiate(qf1.gameObject, qf1.parent).transform;
                    qf.name = string.Empty + idx;
                }
                // Each target starts at zero catches; KillFish relies on these entries to find the
                // fish.
                fishCount.Add(k, 0);

                FishDatum fd = LevelLoader.allFishsDatumById[k];
                for (int j = 0; j < qf.transform.childCount; j++)
                {
                    Transform child = qf.transform.GetChild(j);
                    if (child.name == "Image")
                    {
                        // The fish datum's icon is stored as a string and parsed to an int index
                        // for GetFishIcon.
                        child.GetComponent<Image>().sprite = LevelLoader.GetFishIcon(int.Parse(fd.icon));
                    }
                    else if (child.name == "Count")
                    {
                        child.GetComponent<Text>().text = 0 + "/" + quest.fishs[k];
                    }
                }

                idx++;
            }
            //重置目标
            while ((qf = fishs.transform.FindChild(string.Empty + idx)) != null)
            {
                // Rows left over from a quest with more fish types are destroyed, starting right
                // after the last one used.
                Destroy(qf.gameObject);
                idx++;
            }
        }
    }

	// Use this for initialization
	void Start () {
        // Start runs after the first OnEnable, and it sets the bar to empty before any catch is
        // counted.
        prog = progress.transform.localScale;
        prog.x = 0;
        progress.transform.localScale = prog;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
