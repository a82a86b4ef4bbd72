/*
 * Drives one fish from spawn to removal. Start caches the colliders, the nested sprite renderer
 * and two animators, and sets hp from the fish data scaled by the current level's ap. OnHit plays
 * a shake and a red flash, at most once every 0.4 seconds. OnDie marks the fish as caught and
 * stops its collisions and movement. It then fades the fish, spawns coins through OnMoneyAppear,
 * reports the kill to the quests, and destroys the object after 0.6 seconds. The last coin's tween
 * calls AddScore, which credits the money, and Reborn restores the state so the fish can be used
 * again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Fish : MonoBehaviour
{
	public GameObject goldExplode;
	public Collider2D[] collis;
	internal SpriteRenderer render;
	internal GameObject moneyCircle;

	public FishDatum datum { get; set; }
	public int hp { get; set; }
	public bool catched { get; set; }
	public float scoreRate { get; set; }
	public Tweener tweener { get; set; }
	public int hpMax { get; set; }
	public Animator cAnimator { get; private set; }
	public Animator cShadowAnimator { get; private set; }

	void Start ()
	{
		collis = GetComponents<Collider2D>();
        // Expects the sprite at child 0 of child 0, with the shadow animator at that sprite's
        // first child.
        render = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
		cAnimator = render.GetComponent<Animator>();
		cShadowAnimator = render.transform.GetChild(0).GetComponent<Animator>();
		
		if( datum != null ){
        	// The cast truncates, so datum.hp 100 with ap 0.25 gives 75; an ap of 1 or more gives
        	// 0 or less, which the next clamp lifts to 1.
        	hp = (int)(datum.hp * (1 - LevelLoader.nowLevel.ap));
		}
		else{
			hp = 5;
		}
		if( hp < 1 ) hp = 1;
		hpMax = hp;
    }
	
	void Update ()
	{
        if( gameObject.activeSelf == true && !catched ){
            // Keeps the shadow at a fixed offset from the body while the fish is alive; once the
            // fish is caught, the shadow stays where it is.
            cShadowAnimator.transform.position = cAnimator.transform.position + new Vector3(-0.3f, -0.4f);
		}
    }
	
	/// <summary>
	/// Starting at -1 lets the first hit pass the 0.4-second check.
	/// </summary>
	float hitTime = -1;
    public void OnHit(bool speedUp = false)
    {
        // A hit within 0.4 seconds of the last accepted one is ignored completely, including the
        // speed-up.
        if( Time.time - hitTime >= 0.4f ){
            hitTime = Time.time;
            if( tweener != null && speedUp ){
                tweener.timeScale = 1.1f;
            }
            Sequence s = DOTween.Sequence();
            s.Insert(0, transform.DOShakeRotation(0.4f, new Vector3(0f, 0f, 40f), 5, 30f, true));
            s.Append(render.DOColor(new Color(1f, 0.5f, 0.5f), 0.2f));
            s.Append(render.DOColor(new Color(1f, 1f, 1f), 0.2f));
            s.OnComplete(() => {
				// Restores normal speed after the flash only while hp is above zero.
				if( tweener != null && speedUp && hp > 0 ){
                    tweener.timeScale = 1f;
                }
            });
        }
    }
	
	public void OnMoneyAppear(Text score, Vector3 position, Transform parent, bool skillKilled = false)
    {
		if( datum == null ){
			// Falls back to the "a1" entry when no data was assigned.
			datum = LevelLoader.allFishsDatumById["a1"];
		}
        int amount = datum.money;
        if( moneyCircle ){
            amount *= 2;
        }
		float scale = 1f;
		int goldCount = 3;
		// Tiers use the doubled amount, so money 30 with a money circle becomes 60, which gives 4
		// coins at scale 1.
		if( amount < 10 ){
			scale = 0.5f;
			goldCount = 2;
		}
		else if( amount < 50 ){
			scale = 0.8f;
			goldCount = 3;
		}
		else if( amount < 300 ){
			scale = 1;
			goldCount = 4;
		}
		else{
			scale = 2f;
			goldCount = 6;
		}
		float dur = UnityEngine.Random.Range(0.8f, 1.2f);
		LevelLoader.controlPanel.fishPool.PlayCoinSound(); 
		// A copy, so the random shift for skill kills moves only the label and not the coins.
		Vector3 position2 = new Vector3(position.x, position.y, position.z);
		if( skillKilled ){
			position2.x += UnityEngine.Random.Range(-1f, 1f);
			position2.y += UnityEngine.Random.Range(-1f, 1f);
		}
		if( UnityEngine.Random.Range(0, 100) < 20 ){
			LevelLoader.controlPanel.fishPool.PlayFishDie();
		}
		Text coinDrop = Instantiate(LevelLoader.controlPanel.coinDrop, position2, Quaternion.identity, LevelLoader.controlPanel.coinDrop.transform.parent);
		coinDrop.text = "x" + amount;
		coinDrop.DOFade(0, 0.3f).SetDelay(0.8f).OnComplete(() => {
			Destroy(coinDrop.gameObject);
		});
		coinDrop.gameObject.SetActive(true);
		for( int a = 0; a < goldCount; a++ ){
			Vector3 parentPos = new Vector3(position.x, position.y, position.z);
			// Coins are parented to the given transform, not to the fish, so they outlive Destroy
			// in Disappear.
			GameObject gold = Instantiate(LevelLoader.GetGoldEffect(1), parentPos, Quaternion.identity, parent);
			gold.transform.localScale = new Vector3(scale, scale);
			parentPos.x += UnityEngine.Random.Range(0.5f, 1.5f) * (UnityEngine.Random.Range(0, 100) < 50 ? -1f : 1f);
			parentPos.y += UnityEngine.Random.Range(0.5f, 1f);
			Sequence s = DOTween.Sequence();
			s.id = "count " + datum.fishName + " " + goldCount;
			// Over the first quarter the coin drifts to a random point 0.5–1.5 to the side and
			// 0.5–1 up. It then jumps to the fixed target, swelling to 1.2x and shrinking to 0.3x.
			s.Insert(dur * 0.25f, gold.transform.DOJump(new Vector3(-4.35f, -3.35f), 1f, 3, dur * 0.75f));
			s.Insert(0, gold.transform.DOMove(parentPos, dur * 0.25f));
			s.Insert(dur * 0.25f, gold.transform.DOScale(1.2f * scale, dur * 0.25f));
			s.Insert(dur * 0.5f, gold.transform.DOScale(0.3f * scale, dur * 0.5f));
			// Only the last coin credits the score, so each kill adds money once.
			if( a == goldCount - 1 ){
				s.OnComplete(() => {
					AddScore();
					Destroy(gold.gameObject);
				});
			}
			else{
				s.OnComplete(() => {
					Destroy(gold.gameObject);
				});
			}
		}
	}
	
	public void AddScore()
	{
		int amount = datum.money;
		if( LevelLoader.choosedLevel > 1000 ){
			// Levels 1001–1003 multiply by 20, 60 or 100; for example, money 5 on level 1002 gives
			// 300.
			amount *= new int[]{20, 60, 100}[LevelLoader.choosedLevel - 1001];
		}
        if( moneyCircle ){
            amount *= 2;
        }
        LevelLoader.money += amount;
		GameObject moneyAddShow = LevelLoader.controlPanel.moneyAddShow;
		Text text = moneyAddShow.GetComponentInChildren<Text>();
		// While the popup is still showing, the text after "+" is parsed and accumulated, and the
		// popup grows by 0.1 per add up to 2.
		if( moneyAddShow.activeSelf == true ){
			int showed = int.Parse(text.text.Substring(1));
			showed += amount;
			text.text = "+" + showed;
			Vector3 scale = moneyAddShow.transform.localScale;
			scale.x += 0.1f;
			scale.y += 0.1f;
			if( scale.x > 2f ){
				scale.x = 2;
				scale.y = 2;
			}
			moneyAddShow.transform.localScale = scale;
		}
		else{
			Vector3 scale = moneyAddShow.transform.localScale;
			scale.x = 1f;
			scale.y = 1f;
			moneyAddShow.transform.localScale = scale;
			text.text = "+" + amount;
		}
		moneyAddShow.SetActive(true);
		// Stopping first makes Play restart the animation from its beginning.
		text.GetComponent<Animation>().Stop();
		text.GetComponent<Animation>().Play();
	}

    public void SetCollisEnable(bool enable)
    {
        for (int i = 0; i < collis.Length; i++)
        {
            collis[i].enabled = enable;
        }
    }

    public void SetCollisTrigger(bool isTrigger)
    {
        for (int i = 0; i < collis.Length; i++)
        {
            collis[i].isTrigger = isTrigger;
        }
    }
	
	public void OnDie(Text score, bool showMoney = true)
    {
		catched = true;
		SetCollisEnable(false);
		SetCollisTrigger(false);
		if( tweener != null ){
            tweener.timeScale = 0f;
		}
        if( moneyCircle ){
            moneyCircle.transform.DOScale(0.1f, 0.5f);
        }
        render.DOFade(0.2f, 0.5f);
		if( score != null ){
			LevelLoader.controlPanel.fishPool.AddSp(0.01f);
		}
        // With showMoney false, no coins spawn, so AddScore never runs and no money is credited.
        if( showMoney ){
			OnMoneyAppear(score, transform.position, transform.parent);
		}
		if( score != null && LevelLoader.controlPanel != null && LevelLoader.controlPanel.fishPool != null ){
			QuestsScript questScript = LevelLoader.controlPanel.fishPool.quests;
			if( questScript != null ){
				questScript.KillFish(datum);
				if( questScript.showHintPanel == false ){
					LevelLoader.controlPanel.fishPool.checkJiangquanDrop();
				}
			}
			else{
				LevelLoader.controlPanel.fishPool.checkJiangquanDrop();
			}
		}
		if( tweener != null ){
            tweener.Kill();
        }
        // The 0.6-second delay lets the 0.5-second fade finish before the object is destroyed.
        Invoke("Disappear", 0.6f);
    }

    public void Disappear()
    {
        Destroy(gameObject);
    }

    public void Reborn()
    {
		catched = false;
		// Runs Start when the colliders were never cached, so render and collis exist before they
		// are used below.
		if( collis == null || collis.Length == 0 ){
		    Start();
		}
		SetCollisEnable(true);
        SetCollisTrigger(true);
        gameObject.SetActive(true);
		// Undoes OnDie's fade to 0.2 alpha.
		Color color = render.color;
		color.a = 1f;
		render.color = color;
        if( datum != null ){
        	hp = (int)(datum.hp * (1 - LevelLoader.nowLevel.ap));
		}
		else{
			hp = 5;
		}
		if( hp < 1 ) hp = 1;
		hpMax = hp;
    }
}
