/*
 * Drives a fired bullet after launch: it bounces at the screen edges, rolls damage against the
 * fish it touches and goes back to the pool when finished. CannonFire sets the public fields and
 * the `tweener` that moves the bullet, and this code slows, kills or replaces that tween. A normal
 * bullet switches itself off at its first fish. An energy bullet stays live: on its first fish it
 * starts a short explosion from its `extr` child, then keeps damaging every fish it overlaps.
 * Either kind goes back through CannonFire.PutIntoPool after its last bounce or when its move
 * completes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Bullet : MonoBehaviour
{
	public bool valid=true;
	public Tweener tweener;
	public int damage=1;
	public GameObject bigGold;
	public Text score;
	public bool isEnerge{get;set;}
	public float bulletSpeed {get;set;}
	/// <summary>
	/// Set once the explosion has begun, so touching another fish never restarts the scale tween or
	/// the sounds.
	/// </summary>
	bool isExploding;
	/// <summary>
	/// Fish already damaged by this bullet; HashSet.Add returning false lets both trigger handlers
	/// skip a fish they have already hit.
	/// </summary>
	HashSet<GameObject> fishs=new HashSet<GameObject>();
	/// <summary>
	/// Earliest time the next bounce may happen; a bounce sets it 0.05 s ahead so one edge crossing
	/// is not handled twice in consecutive frames.
	/// </summary>
	float reflectTime;
	int reflectTimes;
	public CircleCollider2D colli;
	internal CannonFire cannon;
	// Use this for initialization
	void Start ()
	{
		colli=GetComponent<CircleCollider2D>();
	}
	// A bullet taken back from the pool bounces afresh.
	void OnEnable ()
	{
		reflectTimes=0;
	}
	void OnTriggerStay2D(Collider2D collider){
		if(!valid){
			return;
		}
		if(!colli.enabled){
			return;
		}
		// Only energy bullets keep hitting fish while overlapping them; a normal bullet does all
		// its work in OnTriggerEnter2D.
		if(!isEnerge){
			return;
		}
		Vector3 pos = transform.position;
		if(pos.x >= 10 || pos.x <= -10 || pos.y >= 6 || pos.y <= -6){
			return;
		}
		if("Fish"==collider.tag){//碰撞鱼儿
			GameObject go = collider.gameObject;
			Fish fish = go.GetComponent<Fish>();
			if(fishs.Add(go)){
				if(CheckFishHit(fish))
					fish.OnHit(true);
				if(fish.hp<=0)
					fish.OnDie(score,true);
			}
		}
	}
	void OnTriggerEnter2D(Collider2D collider){
		if(!valid){
			return;
		}
		if("Wall"==collider.tag){//碰撞墙壁
		}else if("Fish"==collider.tag){//碰撞鱼儿
			// A normal bullet is used up on its first fish contact even when the edge check below
			// then returns early.
			if(!isEnerge){
				valid=false;
				colli.enabled=false;
			}
			{//场景边界处不处理
				Vector3 pos0 = transform.position;
				if(pos0.x >= 10 || pos0.x <= -10 || pos0.y >= 6 || pos0.y <= -6){
					return;
				}
			}
			Animation animation = GetComponent<Animation>();
			GameObject go = collider.gameObject;
			Fish fish = go.GetComponent<Fish>();
			//别的子弹可能已经遇到过这条鱼了.
			if(!fishs.Add(go))
				return;

			// Timescale 0 stops a normal bullet where it struck; an energy bullet is set to 0.3
			// below so it drifts slowly while exploding.
			if(tweener!=null)
				tweener.timeScale=0;
			if(isEnerge){
				Transform tr = transform.FindChild("extr");
				if(tr!=null && !isExploding){
					isExploding=true;
					var auds = tr.GetComponents<AudioSource>();
					foreach (var aud in auds)
					{
						if(aud.clip.name == "energeStay"){
							aud.enabled=false;
						}else {
							aud.enabled=true;
						}
					}
					var ts=tr.DOScale(3,0.2f).OnComplete(()=>{
						valid=false;
						colli.enabled=false;
						tweener.timeScale=0;
						tweener.Kill(false);
						animation.Play();
						tr.gameObject.SetActive(false);
					});
					tweener.timeScale=0.3f;
					// Doubling the radius lets OnTriggerStay2D reach more fish during the
					// explosion.
					colli.radius *= 2;
				}
			}else {
				if(!animation.isPlaying){
					animation.Play();//防止 2次播放此 ani
				}
			}
			if(CheckFishHit(fish))
				fish.OnHit(true);
			if(fish.hp<=0)
				fish.OnDie(score,true);
		}
	}
	bool CheckFishHit(Fish fish){//降低伤害
		int damageG=damage;
		if(isEnerge){//威力翻倍
			damageG*=2;
		}
		int atkDown = UnityEngine.Random.Range(0,100);
		// Hit chance is damage over max hp, e.g. damage 2 doubled to 4 against hpMax 20 hits when
		// the roll is 0..19, so 20%.
		if(atkDown*0.01f < damageG*1f/fish.hpMax ){//如果降低击中概率成功,
			fish.hp -=damageG;
			return true;
		}
		return false;
	}
	
	internal static bool InScreen(Vector3 position){
		if(Math.Abs(position.x)<6.4 && Math.Abs (position.y)<3.6)
			return true;
		else return false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = transform.position;
		if(!InScreen(pos) && Time.time>reflectTime ){
			// The counter is read before it increments, so four bounces happen and the fifth exit
			// returns the bullet to the pool.
			if(reflectTimes++>3){

				tweener.Kill(false);
				CannonFire.PutIntoPool(this);
				return;
			}
			reflectTime=Time.time+.05f;
			// Turns rotation z into a travel direction (sprite faces +y), e.g. z 330 gives 420 %
			// 360 = 60°, up and to the right.
			float angle = transform.localEulerAngles.z;
			angle+=90;
			angle %=360;
			if(angle<0)
				angle+=360;
			// Each wall mirrors the direction, e.g. 60° at the top wall becomes 360 - 60 = 300°,
			// and 150° at the left wall becomes 90 - (150 - 90) = 30°.
			if(pos.y >= 3.6){
				if(angle<90){
					angle=360-angle;			
				}else {//方向向上
					angle=180-angle;
					angle+=180;
				}
			}else if(pos.x <= -6.4){
				if(angle<180){
					angle-=90;
					angle=90-angle;
				}else {
					angle=270-angle;
					angle+=270;
				}
			}else if(pos.y <= -3.6){
				if(angle<270){
					angle=270-angle;
					angle=90+angle;				
				}else {
					angle=360-angle;
				}
			}else if(pos.x >= 6.4){
				if(angle<90){
					angle=90-angle;			
					angle=90+angle;			
				}else {
					angle=540-angle;
				}
			}else{
				return;
			}
			// A new target 20 units along the reflected direction, far enough to reach another
			// edge before the tween completes.
			float x1=pos.x+20*Mathf.Cos(angle*3.1415925f/180);
			float y1=pos.y+20*Mathf.Sin(angle*3.1415925f/180);
			transform.localEulerAngles=new Vector3(0,0,angle-90);
			tweener.timeScale=0;
			tweener.Kill(false);
			tweener=transform.DOMove(new Vector3(x1,y1,pos.z),bulletSpeed,false)
				.SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(()=>{
					gameObject.SetActive(false);
					CannonFire.PutIntoPool(this);
				});
		}
	}
	public void HandleCatchedFishs(){
		GameObject.Destroy(gameObject);
		if(valid){
			valid=false;
			colli.isTrigger=false;
			colli.enabled=false;
			gameObject.SetActive(false);
			Debug.Log(" handing all fishs "+fishs);
			foreach (var item in fishs)
			{
			}
		}
	}
}
