/*
 * Runs a skill that pulls every visible, uncaught fish toward this object and then kills them.
 * DragAllFish scans fishPool's children, both single fish and fish inside "Yuzhen"-tagged groups.
 * It marks each chosen fish caught, turns off its collisions, freezes its path tween, moves it
 * here over delay seconds and remembers it. KillAllFish then kills each remembered fish with money
 * pop-ups and empties the list. EffectEnd resets the Animator flag and hides the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SkillEffect1 : MonoBehaviour {

    public GameObject fishPool;
    public Text score;
    public Text skill1Count;

    //有动画的鱼
    private List<Fish> catchedFishs = new List<Fish>();

    // Use this for initialization
    void Start () {
		
	}

    /// <summary>
    /// Refreshes the displayed skill count each time the effect is shown.
    /// </summary>
    private void OnEnable()
    {
        skill1Count.text = string.Empty + LevelLoader.skill1Count;
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void DragAllFish(float delay)
    {
        foreach(Transform tr in fishPool.transform)
        {
            //鱼直接的移动目标
            if(tr.gameObject.tag == "Fish")
            {
                if(!tr.gameObject.activeSelf)
                {
                    continue;
                }
                Fish f = tr.gameObject.GetComponent<Fish>();

                if (f.catched)
                    continue;

                if (!LevelLoader.InScreen(tr.position))
                    continue;

                // The catched flag stops a fish from being collected twice, whether by another
                // DragAllFish call or by the group loop.
                f.catched = true;   //不会再参与碰撞
                f.SetCollisEnable(false);
                f.tweener.timeScale = 0;
                f.OnHit(false);
                //屏幕内的添加到catchedFishs
                catchedFishs.Add(f);
                tr.gameObject.GetComponent<Collider2D>().enabled = false;
                f.tweener.Pause();
                // The linear move ignores the frozen path tween; the fish slides straight to the
                // effect's position over the delay.
                tr.gameObject.transform.DOMove(transform.position, delay).SetEase(Ease.Linear);
                continue;
            }
            //鱼阵的移动目标
            else
            {
                // Children tagged "Yuzhen" are groups whose own children are fish, so each one is
                // scanned one level deeper with the same checks.
                if (tr.gameObject.tag != "Yuzhen")
                    continue;
                if (!tr.gameObject.activeSelf)
                    continue;

                foreach (Transform itr in tr)
                {
                    if (itr.gameObject.tag != "Fish")
                        continue;
                    if (!itr.gameObject.activeSelf)
                        continue;
                    Fish fish = itr.gameObject.GetComponent<Fish>();
                    if (fish.catched)
                        continue;   //已经被捕获

                    if (!LevelLoader.InScreen(itr.position))
                        continue;

                    fish.SetCollisEnable(false);
                    fish.catched = true;  //不可移动

                    // Fish inside a group may have no tweener, so it is checked before freezing or
                    // pausing it.
                    if (fish.tweener != null)
                        fish.tweener.timeScale = 0;
                    fish.OnHit(false);
                    //屏幕内的添加到catchedFishs
                    catchedFishs.Add(fish);

                    itr.gameObject.GetComponent<Collider2D>().enabled = false;
                    //中心位置
                    if(fish.tweener != null)
                        fish.tweener.Pause();
                    itr.gameObject.transform.DOMove(transform.position, delay).SetEase(Ease.Linear);
                }
            }
        }
    }

    //结束时杀所有鱼
    public void KillAllFish()
    {
        int money = 0;
        foreach (Fish fish in catchedFishs)
        {
            // Fish are killed in the order they were collected, and each one's money pop-up flies
            // from this effect's position.
            fish.OnDie(score, false);
            //统计死亡鱼的money
            money += fish.datum.money;
            //Money's Tweener
            fish.OnMoneyAppear(score, transform.position, fishPool.transform, true);
        }
        // Clearing the list means the next use of the skill starts empty and doesn't kill the same
        // fish again.
        catchedFishs.Clear();
    }

    public void EffectEnd()
    {
        // The canEffect flag is reset before hiding, so the Animator doesn't start the effect
        // again when the object is shown next.
        GetComponent<Animator>().SetBool("canEffect", false);
        this.gameObject.SetActive(false);
    }

}
