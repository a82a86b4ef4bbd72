/*
 * Runs one timed level of fish spawning. Start loads the chosen level, sets the timer and
 * ticket-drop window, and has InitCaches pool one fish per wave. Each pooled object is queued
 * under its name by PutIntoCached, and that name is appended to the wave's list in fishNameRnds.
 * Update counts down the time, feeds the energy and time bars, and opens ticket-drop windows. For
 * each due wave it takes the next listed name, dequeues that object through GetFromCached and
 * starts it with FishAppear. When a wave runs out of names or pooled objects, the ReinitCaches
 * coroutine builds more, and the generating flag stops a second coroutine for that wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core.PathCore;
using System.Xml.Serialization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Random = UnityEngine.Random;

/// <summary>
/// 鱼类生成器
/// </summary>
public class FishGenerator : MonoBehaviour
{
    /// <summary>
    /// 子弹
    /// </summary>
    public List<GameObject> bullets = new List<GameObject>();

    /// <summary>
    /// 鱼
    /// </summary>
    public List<GameObject> fishs = new List<GameObject>();

    public Text score;
    public Text leftTimeText;
    public Image hpBar;
    public Image spBar;
    /// <summary>
    /// Prefab attached to a few fish as they appear; FishAppear scales it to the fish's texture
    /// width.
    /// </summary>
    public GameObject circleMoney;
    /// <summary>
    /// Activated in Start; its passLevel value decides win or loss when the timer runs out.
    /// </summary>
    public QuestsScript quests;
    /// <summary>
    /// Activated whenever checkJiangquanDrop grants a ticket.
    /// </summary>
    public ScriptJiangquanDrop dropJiangquan;

    public int nowLevel = 1;

    /// <summary>
    /// 是否处于热带鱼来袭场景内
    /// </summary>
    public bool isInMultiScene = false;
    /// <summary>
    /// 计时器
    /// </summary>
    private float countTime = 0;

    /// <summary>
    /// 剩余时间
    /// </summary>
    private float leftTime = 0;
    /// <summary>
    /// 各波次下次生成的时间
    /// </summary>
    private float[] timeRecords;

    /// <summary>
    /// 各波次已生成的数量
    /// </summary>
    private int[] generateCounts;

    /// <summary>
    /// 背景
    /// </summary>
    public SpriteRenderer background;

    /// <summary>
    /// 暂停
    /// </summary>
    private bool pause = false;

    /// <summary>
    /// Taken from this GameObject in Start; PlayCoinSound reuses the clip already assigned to it.
    /// </summary>
    private AudioSource asrc;

    public AudioClip[] fishDieSounds;

    /// <summary>
    /// Earliest Time.time at which PlayFishDie may play again.
    /// </summary>
    private float nextFishSoundTime;

    /// <summary>
    /// 鱼缓存
    /// </summary>
    private Dictionary<string, Queue<GameObject>> fishCachs = new Dictionary<string, Queue<GameObject>>();

    /// <summary>
    /// For each wave index, the names of the objects pooled for that wave, in creation order.
    /// Update reads entry generateCounts[i] as the next fish to spawn, so the list must grow before
    /// the count reaches its length.
    /// </summary>
    private Dictionary<int, List<string>> fishNameRnds = new Dictionary<int, List<string>>();

    /// <summary>
    /// PlayOneShot lets the coin sound overlap whatever the source is already playing, at half
    /// volume.
    /// </summary>
    public void PlayCoinSound()
    {
        asrc.PlayOneShot(this.asrc.clip, 0.5f);
    }

    public void PlayWinOrLose(bool win)
    {
        asrc.PlayOneShot(win ? this.soundWin : this.soundLose, 1.5f);
    }

    public void PlayFishDie()
    {
        // Throttles death sounds: a sound played at time 10 blocks further calls until just after
        // 15.
        if(Time.time<=this.nextFishSoundTime) return;
        this.nextFishSoundTime = Time.time + 5f;
        asrc.PlayOneShot(this.fishDieSounds[UnityEngine.Random.Range(0,this.fishDieSounds.Length)], 0.5f);
    }

    /// <summary>
    /// Update may call Start again once the level is found, so pools, name lists and every DOTween
    /// tween are reset before the level is rebuilt.
    /// </summary>
    private void Start()
    {
        fishCachs.Clear();
        fishNameRnds.Clear();
        // Discards tweens left from an earlier scene, so the tweens that FishInit creates are the
        // only live ones.
        DOTween.KillAll();
        DOTween.ClearCachedTweens();
        DOTween.Clear();
        
        asrc = GetComponent<AudioSource>();
        isEnergeAttack = false;
        // If the level still can't be found after reloading, this returns early and leaves the
        // wave arrays unallocated; Update retries the lookup each frame and runs Start once found.
        level = LevelLoader.GetLevel(LevelLoader.choosedLevel);
        if(level==null)
        {
            LevelLoader.LoadLevels();
            level = LevelLoader.GetLevel(LevelLoader.choosedLevel);
            if(level==null)
            {
                return;
            }
        }
        // A negative maxTime means no limit: the text shows "Max", and Update's countdown never
        // runs because leftTime is not positive.
        if (leftTimeText != null)
        {
            leftTime = level.maxTime;
            this.maxLeftTime = level.maxTime;
            if (leftTime < 0)
            {
                leftTimeText.text = "Max";
            }
            else
            {
                // The drop window is taken from the unscaled time, and the total time is scaled
                // afterwards. Example: maxTime 200 gives a window from 20 s to 140 s and a
                // starting chance of a tenth of the level's chance. With a cannon factor of 1.5,
                // leftTime and maxLeftTime both become 300.
                leftTime  *= LevelLoader.CANNON_HP_EXTRA[LevelLoader.usingCannonSeatIndex];
                startJiangquanDropTime = maxLeftTime * 0.1f;
                endJiangquanDropTime = maxLeftTime * 0.7f;
                canJiangquanDropChance = level.jiangquanDropChance * 0.1f;
                this.maxLeftTime *= LevelLoader.CANNON_HP_EXTRA[LevelLoader.usingCannonSeatIndex];
                // Minutes and seconds, e.g. 125 s shows "02:05".
                leftTimeText.text = String.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(leftTime / 60),
                    Mathf.FloorToInt(leftTime % 60));
            }
        }


        // All three arrays are sized to the wave count and indexed by wave in Update, CreateCaches
        // and ReinitCaches.
        timeRecords = new float[level.timeData.Length];
        generating = new bool[level.timeData.Length];
        generateCounts = new int[level.timeData.Length];
        //预生成鱼
        Debug.Log(DateTime.UtcNow + " init caches");
        // Builds only one object per wave up front; the rest come from ReinitCaches when Update
        // asks for more.
        InitCaches(level, transform);
        Debug.Log(DateTime.UtcNow + " init end caches");

        this.background.sprite = Resources.Load("background/"+level.icon, typeof(Sprite)) as Sprite;


        // The energy bar's localScale.x is itself the energy value in 0..1, which AddSp reads and
        // writes; it starts empty.
        Vector3 scaleSpBar = this.spBar.transform.localScale;
        scaleSpBar.x = 0;
        this.spBar.transform.localScale = scaleSpBar;
        this.quests.gameObject.SetActive(true);
        Umeng.GA.StartLevel(LevelLoader.choosedLevel + string.Empty);
    }

    /// <summary>
    /// Stays null until a level lookup succeeds; Update treats null as not yet started.
    /// </summary>
    public LevelDatum level
    {
        get;
        set;
    }

    /// <summary>
    /// True from the moment the energy bar fills until AddSp drains it below zero. While true,
    /// Update adds no passive energy and AddSp accepts only decreases.
    /// </summary>
    public bool isEnergeAttack
    {
        get;
        set;
    }

    /// <summary>
    /// The flag makes Update return before the timer or spawning advance; the tweens are frozen
    /// separately.
    /// </summary>
    public void Pause()
    {
        this.pause = true;
        LevelLoader.controlPanel.isGamePause = true;
        SetAllFreeze(this.pause);
    }
    /// <summary>
    /// "全军暂停，停止运行" - 古德里安
    /// </summary>
    /// <param name="freeze"></param>
    private void SetAllFreeze(bool freeze)
    {
        // Only direct children are visited, except Yuzhen groups, whose fish sit one level deeper.
        // Inactive pooled objects are skipped because FishInit leaves their tweens paused. A
        // timeScale of 0 freezes a tween, and 1 restores it, replacing any random factor set by
        // OnStepComplete.
        foreach (Transform child in transform)
        {
            if (child.tag == "Fish")
            {
                if (child.gameObject.activeSelf)
                {
                    Fish fish = child.GetComponent<Fish>();
                    if (fish != null)
                    {
                        if (fish.tweener != null)
                        {
                            fish.tweener.timeScale = freeze ? 0 : 1;
                        }
                    }
                }
            }
            else if (child.tag == "Bullet")
            {
                if (child.gameObject.activeSelf)
                {
                    Bullet bullet = child.GetComponent<Bullet>();
                    if (bullet != null)
                    {
                        if (bullet.tweener != null)
                        {
                            bullet.tweener.timeScale = freeze ? 0 : 1;
                        }
                    }
                }
            }
            else if (child.tag == "Yuzhen")
            {
                for (int i = 0; i < child.childCount; i++)
                {
                    Transform fishChild = child.GetChild(i);
                    if (fishChild.gameObject.activeSelf)
                    {
                        Fish fish = fishChild.GetComponent<Fish>();
                        if (fish != null)
                        {
                            if (fish.tweener != null)
                            {
                                fish.tweener.timeScale = freeze ? 0 : 1;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unfreezes the tweens first, then clears the control panel's pause flag.
    /// </summary>
    public void Resume()
    {
        this.pause = false;
        SetAllFreeze(this.pause);
        LevelLoader.controlPanel.isGamePause = false;
    }

    /// <summary>
    /// 检查是否可以掉落奖券
    /// </summary>
    public void checkJiangquanDrop()
    {
        // Each call uses up one of the eligible-fish slots granted when a drop window opened. The
        // postfix increment counts every roll that passes the chance, whether or not LevelLoader
        // then allows the drop. Example: with a limit of 2, the third passing roll compares 2 < 2
        // and stops.
        if(this.canJiangquanDropFishCount>0)
        {
            this.canJiangquanDropFishCount--;
            if(this.canJiangquanDropChance>Random.Range(0f,1f))
            {
                if(this.jiangquanDropTimes++ < this.level.jiangquanDropTimesPerBattle&&LevelLoader.CheckAndSetJiangquanDrop(this.level,1))
                {
                    this.dropJiangquan.gameObject.SetActive(true);
                    LevelLoader.jiangquan++;
                }
            }

        }
    }

    /// <summary>
    /// Scaled total time: the denominator of the time bar and the base for the drop-window period.
    /// </summary>
    float maxLeftTime;
    /// <summary>
    /// 奖券掉落的开始时间与结束时间
    /// </summary>
    float startJiangquanDropTime = 10f;
    /// <summary>
    /// These defaults apply only when there is no time text; Start overwrites them for timed
    /// levels.
    /// </summary>
    float endJiangquanDropTime = 100f;
    /// <summary>
    /// 可以掉落奖券的鱼数量
    /// </summary>
    int canJiangquanDropFishCount;
    /// <summary>
    /// 可以掉落奖券的概率
    /// </summary>
    float canJiangquanDropChance;
    /// <summary>
    /// Share of maxLeftTime between window openings; for 300 s that is one opening every 15 s.
    /// </summary>
    public float periodJiangquanDropTimeRate = 0.05f;
    /// <summary>
    /// Number of kill checks each opening grants. It is assigned, not added, so unused slots do not
    /// carry over.
    /// </summary>
    public int initCountCanJiangquanDropFish = 1;
    /// <summary>
    /// Rolls that passed the chance so far in this battle, compared with the level's per-battle
    /// limit.
    /// </summary>
    int jiangquanDropTimes;

    /// <summary>
    /// 正在生成数据
    /// </summary>
    private bool[] generating;

    // Update is called once per frame
    void Update()
    {
        if (level == null)
        {

            LevelLoader.LoadLevels();
            level = LevelLoader.GetLevel(LevelLoader.choosedLevel);
            if(level==null)
            {
                return;
            }


            // Found at last: the level is set up as Start would have done.
            Start();
        }

        if (pause)
        {
            return;
        }


        // The previous time is kept so thresholds crossed during this frame can be detected
        // exactly once.
        var oldTime = countTime;
        countTime += Time.deltaTime;
        // Fires on the frame countTime crosses the window start, then pushes the start one period
        // ahead. Example: start 20 and period 15 open windows at 20, 35, 50 and so on, but none at
        // or after the end time. The chance grows by a tenth of the level chance each opening
        // until it reaches that chance.
        if(countTime>=startJiangquanDropTime&& oldTime<startJiangquanDropTime && countTime<endJiangquanDropTime)
        {
            startJiangquanDropTime += periodJiangquanDropTimeRate * maxLeftTime;
            if(this.canJiangquanDropChance<this.level.jiangquanDropChance)
            {
                this.canJiangquanDropChance += this.level.jiangquanDropChance * 0.1f;
            }
            this.canJiangquanDropFishCount = this.initCountCanJiangquanDropFish;
        }

        
        var oldLeft = leftTime;
        // After the frame that reaches zero, leftTime is no longer positive, so the end-of-time
        // dialog is shown only once.
        if (leftTime > 0)
        {
            leftTime -= Time.deltaTime;
            if (leftTime <= 0)
            {
                if (leftTimeText != null)
                {
                    leftTimeText.text = "00:00";
                }

                // Levels numbered 1001 and up end the same way on either button.
                if(LevelLoader.choosedLevel >= 1001)
                {//挑战模式
                    LevelLoader.controlPanel.DoDialogHint("时间到了", "点击回到主界面",
                        () =>
                        {
                            LoadingHandler.flagToTarget = 3;
                            SceneManager.LoadScene("Loading");
                        },
                        () =>
                        {
                            LoadingHandler.flagToTarget = 3;
                            SceneManager.LoadScene("Loading");
                        },
                        "确认", "取消"
                    );
                }
                else if (quests != null)
                {
                    // A level with a successor shows a dialog where both buttons advance
                    // choosedLevel: confirm loads with flag 1 and cancel with flag 2. The final
                    // level offers only flag 2.
                    if (quests.passLevel)
                    {
                        // last level pass?
                        if (LevelLoader.choosedLevel >= LevelLoader.levels.Count)
                        {
                            //游戏胜利
                            LevelLoader.controlPanel.DoDialogHint("恭喜您", "回主界面吧",
                                () =>
                                {
                                    LoadingHandler.flagToTarget = 2;
                                    SceneManager.LoadScene("Loading");
                                },
                                () =>
                                {
                                    LoadingHandler.flagToTarget = 2;
                                    SceneManager.LoadScene("Loading");
                                },
                                "确定", "确定"
                            );
                        }
                        else
                        
                        {
                            
                            //游戏胜利
                            PlayWinOrLose(true);
                            LevelLoader.controlPanel.DoDialogHint("成功", "是否进入下一关？",
                                () =>
                                {
                                    LevelLoader.choosedLevel++;
                                    LoadingHandler.flagToTarget = 1;
                                    SceneManager.LoadScene("Loading");
                                },
                                () =>
                                {
                                    LoadingHandler.flagToTarget = 2;
                                    LevelLoader.choosedLevel++;
                                    SceneManager.LoadScene("Loading");
                                },
                                "确认", "取消"
                            );
                        }
                    }
                    else
                    {
                        //游戏失败
                        Umeng.GA.FailLevel("" + LevelLoader.level);
                        // Choosing retry loads with flag 1 and leaves choosedLevel unchanged, so
                        // the same level replays.
                        PlayWinOrLose(false);
                        LevelLoader.controlPanel.DoDialogHint("失败", "是否重新开始游戏？",
                            () =>
                            {
                                LoadingHandler.flagToTarget = 1;
                                SceneManager.LoadScene("Loading");
                            },
                            () =>
                            {
                                LoadingHandler.flagToTarget = 2;
                                SceneManager.LoadScene("Loading");
                            },
                            "确认", "取消"
                        );
                    }
                }
            }
            else
            {
                if (leftTimeText != null)
                {
                    leftTimeText.text = String.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(leftTime / 60),
                        Mathf.FloorToInt(leftTime % 60));
                    // Bar width is the fraction of time left, e.g. 150 of 300 gives 0.5.
                    Vector3 scale = hpBar.transform.localScale;
                    scale.x = leftTime / maxLeftTime;
                    hpBar.transform.localScale = scale;
                }
            }
        }

        // Adds 0.01 energy, before the cannon factor, for each whole second crossed; e.g. 4.98 to
        // 5.01 crosses one. At a factor of 1 the bar fills from empty in 100 s.
        if (!isEnergeAttack)
        {
            var fOldCountTime = Mathf.Floor(oldTime);
            var newCountTime = Mathf.Floor(countTime);
            if (newCountTime > fOldCountTime)
            {
                AddSp((newCountTime - fOldCountTime) / 100f);
            }
        }


        var tCountTime = countTime;
        // Spawns at most one fish per wave each frame; full waves are skipped, and the loop stops
        // as soon as pause is set.
        for (var i = 0; i < timeRecords.Length; i++)
        {
            RefreshFishTimeDatum waveDatum = level.timeData[i];
            if (this.generateCounts[i] >= waveDatum.count)
            {
                continue;
            }

            if (pause)
                return;

            // timeRecords starts at 0, so a wave's first fish comes at timeStart and later ones at
            // their own rolled times.
            if (tCountTime >= timeRecords[i] && tCountTime >= waveDatum.timeStart)
            {
                if(!this.fishNameRnds.ContainsKey(i))continue;
                List<string> rnds = this.fishNameRnds[i];
                if(rnds == null)continue;
                // The names pooled so far are all used, so a refill is started; spawning for this
                // wave resumes once new names appear.
                if(rnds.Count<=this.generateCounts[i])
                {
                    if(!this.generating[i])//超出预定范围，生成预定
                    {
                        this.generating[i] = true;
                        StartCoroutine(ReinitCaches(i,waveDatum,transform));
                    }
                    continue;
                }
                string fishName = rnds[this.generateCounts[i]];
                if(fishName==null)
                {
                    if(!this.generating[i])//暂时没有､生成预定
                    {
                        this.generating[i] = true;
                        StartCoroutine(ReinitCaches(i,waveDatum,transform));
                    }
                    continue;
                }
                // Also reparents the object to this generator; it stays inactive until FishAppear.
                var fish = GetFromCached(fishName, transform);
                
                if (fish == null)
                {
                    if(!this.generating[i])//暂时没有､生成预定
                    {
                        this.generating[i] = true;
                        StartCoroutine(ReinitCaches(i,waveDatum,transform));
                    }
                    continue;
                }

                // The next due time is set only after a successful dequeue, so a failed attempt
                // retries next frame. Example: timePeriod [2,4] at countTime 30 gives a time
                // between 32 and 34.
                timeRecords[i] = tCountTime +
                                 (waveDatum.timePeriod.Length == 2
                                     ? Random.Range(waveDatum.timePeriod[0], waveDatum.timePeriod[1])
                                     : waveDatum.timePeriod[0]);

                generateCounts[i]++;
                FishAppear(fish);
            }
        }

    }
    /// <summary>
    /// 创建路径
    /// </summary>
    /// <returns></returns>
    private static List<float[]> RandomPaths(bool isYuzhen=false)
    {
        // Builds a left-to-right path: start x of -8, or -12 for formations, a random y in [-4,4],
        // 0 to 3 waypoints and a mirrored end x with a new y. Half the paths are reversed so fish
        // also cross right to left.
        var paths = new List<float[]>();
        float xf = 12;
        if(!isYuzhen)
        {
            xf = 8;
        }
        float changeSpanX = 12.8f;
        float changeSpanY = 7.2f;
        var x = -xf;
        var y = Random.Range(-4f, 4f);

        paths.Add(new[] { x, y });

        var maxC = 4;
        var c = Random.Range(0, maxC);
        var x2 = -x;
        var y2 = Random.Range(-4f, 4f);
        if(c==0)
        {
            // A straight path with both ends beyond ±3.6 on the same side gets one waypoint, which
            // lies inside ±3.6.
            if(y2<-changeSpanY/2f&&y<-changeSpanY/2f||y2>changeSpanY/2f&&y>changeSpanY/2f)
            {
                c = 1;
            }
        }

        if (c > 0)
        {
            var changeSpanXEach = changeSpanX / c;
            float[] prePoint = null;
            for(int i=0;i<c;i++)
            {
                // Waypoints split the 12.8 span evenly with ±20% jitter. Example: c = 2 and x = -8
                // put waypoint 0 between -2.88 and -0.32 and waypoint 1 near 4.8.
                var changeCurX = changeSpanXEach * (1f + Random.Range(-0.2f,0.2f));

                changeCurX = i * changeSpanXEach + changeCurX + x;
                var changeCurY = 0f;
                if(prePoint==null)
                {
                    changeCurY = Random.Range(-changeSpanY/2f,changeSpanY/2f);
                }
                else
                {
                    changeCurY = prePoint[1];
                    // Later waypoints move 1.44 to 2.4 up or down from the previous one, and are
                    // reflected the other way if they would leave ±3.6.
                    var changeSpanYC = Random.Range(changeSpanY/5f,changeSpanY/3f);
                    changeSpanYC *= Random.Range(0,99)<50 ? 1:-1;
                    changeCurY += changeSpanYC;
                    if(changeCurY>changeSpanY/2f||changeCurY<-changeSpanY/2f)
                    {
                        changeCurY-=2*changeSpanYC;
                    }
                }


                prePoint = new []{ changeCurX, changeCurY };
                paths.Add(prePoint);
            }



        }

        paths.Add(new[] { x2, y2 });
        var rnd = Random.Range(0, 100);
        if (rnd < 50)
        {
            //倒置list
            paths.Reverse();
        }

        return paths;
    }
    /// <summary>
    /// 增减能量
    /// </summary>
    /// <param name="v">能量</param>
    internal void AddSp(float v)
    {
        if (!isEnergeAttack)
        {
            // The cannon's energy factor applies only to gains outside an attack.
            v *= LevelLoader.CANNON_SP_EXTRA[LevelLoader.usingCannonSeatIndex];
        }
        var scale = spBar.transform.localScale;
        // Outside an attack only gains count, and during one only drains, so each phase moves the
        // bar one way.
        if (!isEnergeAttack && v > 0 || isEnergeAttack && v < 0)
        {
            scale.x += v;
        }
        // Dropping below zero ends the attack, while exactly zero does not. Reaching 1 caps the
        // bar and starts the attack, e.g. 0.95 + 0.1 becomes 1.
        if (scale.x < 0)
        {
            isEnergeAttack = false;
            scale.x = 0;
        }
        if (scale.x >= 1)
        {
            scale.x = 1;
            ShowThunderEffectAndCannonCanLauncher();
        }
        spBar.transform.localScale = scale;
    }
    /// <summary>
    /// 能量已满，进入能量攻击状态
    /// </summary>
    private void ShowThunderEffectAndCannonCanLauncher()
    {
        isEnergeAttack = true;
    }
    
    /// <summary>
    /// 初始化鱼
    /// </summary>
    /// <param name="fish"></param>
    /// <param name="paths"></param>
    private void FishInit(GameObject fish, List<Vector3> paths,string name, float speed, Transform parent)
    {
        // Places the fish at the first point and tweens it along a CatmullRom curve. Because of
        // SetSpeedBased, the speed value is units per second, not a duration. Reaching the end
        // calls OnDie(null, false). Each completed step rolls a speed factor of 0.8 to 1.2 for the
        // tween and both animators.
        var fishChild = fish.GetComponent<Fish>();
        fishChild.transform.position = paths[0];
        fish.name = name;
        fishChild.Reborn();
        var tweener = fish.transform.DOPath(paths.ToArray(), speed, PathType.CatmullRom, PathMode.Sidescroller2D)
            .SetEase(Ease.Linear)
            .SetLookAt(0.02f)
            .SetSpeedBased();
        tweener.OnComplete(delegate
        {
            fishChild.OnDie(null, false);
        });
        tweener.OnStepComplete(delegate
        {
            var f = UnityEngine.Random.Range(0.8f,1.2f);
            tweener.timeScale = f;
            fishChild.cAnimator.speed = f;
            fishChild.cShadowAnimator.speed = f;
        });
        fishChild.tweener = tweener;
        fish.transform.parent = parent;


        // Left inactive with its tween paused, so it waits in the pool until FishAppear plays it.
        fish.SetActive(false);
        fishChild.tweener.Pause();

    }

    /// <summary>
    /// 鱼生成时执行
    /// </summary>
    /// <param name="fish">鱼的游戏对象</param>
    private void FishAppear(GameObject fish)
    {
        // Formation members each get a money circle at 4 in 99 odds (Random.Range(1,100) yields 1
        // to 99); single fish get one at 9 in 99.
        if (fish.tag == "Yuzhen")
        {//鱼阵
            fish.SetActive(true);
            for (int i = 0; i < fish.transform.childCount; i++)
            {
                var fishChild = fish.transform.GetChild(i);
                fishChild.gameObject.SetActive(true);
                var child = fishChild.GetComponent<Fish>();
                child.tweener.Play();

                if(Random.Range(1, 100) < 5)
                {
                    GameObject cMoneyC = Instantiate(circleMoney, child.transform);
                    cMoneyC.transform.localPosition = Vector2.zero;
                    child.moneyCircle = cMoneyC;
                    var width = child.render.sprite.texture.width;
                    // A 512-pixel texture gives 2 × 0.5 = 1.0 and a 128-pixel one 0.25. The result
                    // is capped at 1.5, then divided by the fish scale to cancel the parent's scale.
                    float scaleAtt1 = width / 256f;
                    scaleAtt1 *= 0.5f;
                    scaleAtt1 = Mathf.Min(1.5f,scaleAtt1);
                    scaleAtt1 /= child.datum.scale;
                    cMoneyC.transform.localScale = new Vector3(scaleAtt1,scaleAtt1,1);
                }
            }
        }
        else
        {//普通鱼类
            var child = fish.GetComponent<Fish>();
            fish.SetActive(true);
            child.tweener.Play();

            // The width is capped at 1.5 and divided by the fish scale, as for formation members.
            if(Random.Range(1, 100) < 10)
            {//增加*血的鱼概率
                GameObject cMoney = Instantiate(circleMoney, fish.transform);
                cMoney.transform.localPosition = Vector2.zero;
                child.moneyCircle = cMoney;
                var width = child.render.sprite.texture.width;
                float scaleAtt1 = width / 256f;
                scaleAtt1 *= 0.5f;
                scaleAtt1 = Mathf.Min(1.5f,scaleAtt1);
                scaleAtt1 /= child.datum.scale;
                cMoney.transform.localScale = new Vector3(scaleAtt1,scaleAtt1,1);
            }

        }

    }

    /// <summary>
    /// 将入侵鱼回收
    /// </summary>
    /// <param name="fish"></param>
    public void PutIntoCached(GameObject fish)
    {
        // Objects are pooled by their current name; a formation is pooled as a whole group under
        // the formation name. A queue is created on first use.
        Queue<GameObject> cached = null;
        if (!fishCachs.ContainsKey(fish.name))
        {
            cached = new Queue<GameObject>();
            fishCachs.Add(fish.name, cached);
        }
        cached = fishCachs[fish.name];
        cached.Enqueue(fish);
        fish.gameObject.SetActive(false);
    }

    private void CreateCaches(int di, RefreshFishTimeDatum rdatum, Transform parent)
    {
        #region 生成关键点

        GameObject fishO = null;
        // A name starting with 'z' denotes a formation, which also gets the wider start x from
        // RandomPaths.
        var name = rdatum.fishNames[Random.Range(0, rdatum.fishNames.Length)];

        List<float[]> points = null;
        if (rdatum.pathId == 0)
        {
            points = RandomPaths(name[0]=='z');//路径随机
        }
        else
        {
            // A non-zero pathId uses a fixed path from LevelLoader instead of a random one.
            points = LevelLoader.GetPathPoints(rdatum.pathId);//路径预定
        }

        // The speed is either a single fixed value or drawn at random between two values.
        var speed = rdatum.speed[0];
        if (rdatum.speed.Length == 2)
        {
            speed = Random.Range(rdatum.speed[0], rdatum.speed[1]);
        }


        var vs = new List<Vector3>(points.Count);
        foreach (float[] p in points)
        {
            vs.Add(new Vector3(p[0], p[1]));
        }

        #endregion
        if (name[0]=='z')
        {
            //生成鱼阵
            var yuzhenFather = LevelLoader.GetYuzhen(name);
            if (yuzhenFather == null)
                return;

            // The formation is an empty group tagged Yuzhen, holding clones of each template
            // child; the child index sets their drawing order.
            fishO = new GameObject();
            fishO.tag = "Yuzhen";
            fishO.transform.parent = parent;

            var fishArr = new Transform[yuzhenFather.transform.childCount];
            for (int j = 0; j < yuzhenFather.transform.childCount; j++)
            {
                fishArr[j] = CloneFish(yuzhenFather.transform.GetChild(j).gameObject, fishO.transform, j).transform;
            }

            int ij = 1;
            foreach (var f in fishArr)
            {
                #region generateChildFishPosition
                var sjPaths = new List<Vector3>(points.Count);
                foreach (float[] path in points)
                {
                    var xf = path[0];
                    var yf = path[1];
                    // Each member follows the shared path offset by its place in the template plus
                    // up to ±0.5 jitter per point, so the group keeps its shape only loosely.
                    var xxf = Random.Range(-0.5f, 0.5f);
                    var yyf = Random.Range(-0.5f, 0.5f);
                    sjPaths.Add(new Vector3(xf + f.localPosition.x + xxf,
                        yf + f.localPosition.y + yyf));
                }


                var fish = f.gameObject;

                // Members are named name-1, name-2 and so on; the group itself takes the plain
                // name.
                FishInit(fish, sjPaths, name+"-"+ij++, speed, fishO.transform);
                #endregion
            }
        }
        else
        {
            var fish = LevelLoader.GetFishObj(name);
            if (fish == null)
                return;
            fishO = CloneFish(fish, parent);
            fishO.tag = "Fish";
            FishInit(fishO, vs, name, speed, transform);
        }
        fishO.name = name;
        PutIntoCached(fishO);

        // The name is listed only after the object is pooled. A missing template returns before
        // this, adds no name, and leaves Update to request another refill.
        this.fishNameRnds[di].Add(name);
    }

    public IEnumerator ReinitCaches(int di,RefreshFishTimeDatum rdatum, Transform parent)
    {
        // Builds a tenth of the wave count, but at least 2, spaced 0.2 s apart to spread the
        // instantiation cost. Example: count 35 gives 3 and count 12 gives 2.
        var min = rdatum.count/10;
        if(min<2)
        {
            min = 2;
        }
        Debug.Log("reiniting " + di+"\t"+rdatum.fishNames+"\t"+min);
        for(int i=0;i<min;i++)
        {
            CreateCaches(di, rdatum, parent);
            yield return new WaitForSeconds(0.2f);
        }
        // Cleared only after the last object, so Update cannot start an overlapping refill for
        // this wave.
        this.generating[di] = false;
        Debug.Log("reinited OK~~ " + di+"\t"+rdatum.fishNames+"\t"+min);
        yield return new WaitForSeconds(0.2f);
    }

    public void InitCaches(LevelDatum datum, Transform parent)
    {
        // Each wave gets a fresh name list before its first object is created, which CreateCaches
        // needs to append to.
        for (var ii = 0; ii < datum.timeData.Length; ii++)
        {
            RefreshFishTimeDatum waveDatum = datum.timeData[ii];
            this.fishNameRnds[ii] = new List<string>();

            CreateCaches(ii,waveDatum,parent);

        }
    }
    /// <summary>
    /// 从缓存中获取鱼
    /// </summary>
    /// <param name="fishName">缓存的名字</param>
    /// <returns></returns>
    public GameObject GetFromCached(string fishName, Transform parent)
    {
        // Returns null when no queue exists for the name or it is empty; Update then starts a
        // refill.
        GameObject fish = null;
        if (!fishCachs.ContainsKey(fishName))
        {
            fish = null;
        }
        else
        {
            var cached = fishCachs[fishName];
            if (cached.Count <= 0)
            {
                fish = null;
            }
            else
            {
                fish = cached.Dequeue();
            }
        }
        if (fish == null)
        {
            Debug.Log("xxxxxx " + fishName + " gain null from cacheds");
            return fish;
        }
        fish.transform.parent = parent;
        return fish;
    }

    private static GameObject CloneFish(GameObject fishObj, Transform parent, int indexOfChild = -1)
    {
        // The Fish datum is copied from the template by hand, along with its transform, tag and
        // name.
        var fish = Instantiate(fishObj);
        
        var fishChild = fish.GetComponent<Fish>();
        fishChild.datum = fishObj.GetComponent<Fish>().datum;
        fish.transform.position = fishObj.transform.position;
        fish.transform.localPosition = fishObj.transform.localPosition;
        fish.transform.localRotation = fishObj.transform.localRotation;
        fish.tag = fishObj.tag;
        fish.name = fishObj.name;
        fish.transform.parent = parent;


        // The sprite renderer is expected two levels down, at the first child of the first child.
        var fishTrans = fish.transform.GetChild(0).GetChild(0);

        #region 设置鱼转头外发光层级

        var spriteRenderer = fishTrans.GetComponent<SpriteRenderer>();

        // Single fish get a random even order from 0 to 798. Formation members get (10 + index) ×
        // 2, so they stack in template order and their shadows fit in the odd slots below.
        if (indexOfChild == -1)
        {
            spriteRenderer.sortingOrder = Random.Range(0, 400) * 2;
        }
        else
        {
            spriteRenderer.sortingOrder = (10 + indexOfChild) * 2;
        }
        var light = fishTrans.position;
        // A black, half-transparent copy of the sprite, drawn one order below it, serves as the
        // fish's shadow.
        var lightObj = Instantiate(fishTrans, fishTrans);
        var lightRenderer = lightObj.GetComponent<SpriteRenderer>();
        lightRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;

        // The division is between ints, so orders below 800 add nothing. Example: order 45 gives
        // 45 / 800 = 0, so scaleAtt is 0.003, the shadow scale is 1.097 and a 256-pixel width
        // offsets it by -0.768.
        var scaleAtt = 0.003f + lightRenderer.sortingOrder / 800 * 0.01f;
        var scaleOff = new Vector3(-spriteRenderer.sprite.texture.width * scaleAtt,
            -spriteRenderer.sprite.texture.height * scaleAtt, light.z);
        lightObj.localScale *= 1.1f - scaleAtt;
        lightRenderer.color = new Color(0, 0, 0, 0.5f);
        #endregion
        
        fishChild.Reborn();
        fishChild.transform.localScale = new Vector3(fishChild.datum.scale, fishChild.datum.scale, 0);
        
        lightObj.localPosition = scaleOff;

        // Dividing by the fish scale keeps the shadow offset the same size in the world whatever
        // the fish's scale.
        lightObj.localPosition /= fishChild.datum.scale;
        
        return fish;
    }
    #region 弹窗用

    /// <summary>
    /// Played by PlayWinOrLose at a volume scale of 1.5 when the timer ends.
    /// </summary>
    public AudioClip soundWin;
    public AudioClip soundLose;

    #endregion
}
