/*
 * Controls one cannon: aiming, the auto-fire timer, paying for shots and launching bullets. Update
 * turns `rotatedOne` by `moveDir` and plays the firing Animation at `fireDelay` intervals while
 * `autoFire` is on. Fire charges `cost` from LevelLoader.money, then puts a bullet at each child
 * tagged "BulletOutter" and tweens it toward `bulletTarget`. Bullets live under `pool` and are
 * named by cannon id, so GetFromPool and PutIntoPool reuse normal bullets across shots. FireEnd
 * carries out a cannon swap queued in the control panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CannonFire : MonoBehaviour
{
  public bool autoFire { get; internal set; }
  public const byte MOVE_DIRECTION_HOLD = 0;
  public const byte MOVE_DIRECTION_LEFT = 1;
  public const byte MOVE_DIRECTION_RIGHT = 2;
  public byte moveDir { get; set; }
  public int cannonId { get; private set; }
  public Bullet bullet;
  Animation anima;
  public FishGenerator generator;
  public GameObject pool;
  public float fireDelay = 0.3f;
  public float bulletSpeed = 3;
  public Text textScore;
  double sumFireTime;
  double lastFireTime;

  public GameObject rotatedOne;
  public GameObject bulletPositionObj;
  public GameObject bulletTarget;
  public GameObject energe;
  public int cost = 1;
  // Use this for initialization
  void Start()
  {
    anima = GetComponent<Animation>();
    // Reads the single character after "Cannon" in the object name, e.g. "Cannon3" gives 3, which
    // then names its bullets "Bullet3".
    cannonId = Convert.ToInt32(this.transform.name.Substring("Cannon".Length, 1));

  }
  public static void PutIntoPool(Bullet bullet)
  {
    bullet.gameObject.SetActive(false);
    if (bullet.tweener != null)
      bullet.tweener.Kill(false);
    // Energy bullets carry an extra child and are destroyed rather than kept, matching GetFromPool
    // skipping them.
    if (bullet.isEnerge)
      Destroy(bullet.gameObject);
  }
  public void FireEnd()
  {
    int index = LevelLoader.controlPanel.swapCannonId;
    // A nonzero `swapCannonId` is a queued swap and a 1-based index into `cannons`; it is cleared
    // first so the swap runs once.
    if (index > 0)
    {//swap to 
      LevelLoader.controlPanel.swapCannonId = 0;
      GameObject cannon = LevelLoader.controlPanel.cannon;
      CannonFire c = cannon.GetComponent<CannonFire>();
      bool auto = c.autoFire;
      c.autoFire = false;
      cannon.SetActive(false);
      cannon = LevelLoader.controlPanel.cannons[index - 1];
      LevelLoader.controlPanel.cannon = cannon;
      cannon.SetActive(true);
      // Auto fire carries over to the new cannon only if its index is within the unlocked range,
      // where it is also saved as the used cannon.
      if (index > LevelLoader.unlockedCannonIndex)
      {
        auto = false;
      }
      else
      {
        LevelLoader.usedCannonIndex = index;
      }
			cannon.GetComponent<CannonFire>().autoFire = auto;
			if(auto)
	      cannon.GetComponent<Animation>().Play();
    }
  }
  public static Bullet GetFromPool(string name, Transform parent)
  {
    // An idle normal bullet of this cannon; energy bullets are not reused.
    foreach (Transform child in parent)
    {
      Bullet bullet = child.GetComponent<Bullet>();
      if (bullet != null && child.name == name && !child.gameObject.activeSelf && !bullet.isEnerge)
        return bullet;
    }
    return null;
  }
  // Update is called once per frame
  void Update()
  {
    if (LevelLoader.controlPanel.isGamePause)
    {
      return;
    }
    sumFireTime += Time.deltaTime;
		// Waits for the previous firing animation to finish, so `fireDelay` is a minimum gap
		// between shots.
		if(autoFire && sumFireTime - lastFireTime >= fireDelay && !anima.isPlaying)
		{
			lastFireTime = sumFireTime;
			anima.Play();
		}
		if(moveDir!=MOVE_DIRECTION_HOLD){
			// Left turns by +2°, right by -2°, per frame at 30 fps; scaled by frame rate, at 60
			// fps the step is 1°. A frame rate under 1 falls back to 30.
			float step=moveDir==MOVE_DIRECTION_LEFT?2f:-2f;
			float fps = ShowFps.fps;
			if(fps<1){
				fps=30;
			}
			//动画放下 速度问题
			step=step*30/fps;
			Vector3 angles = rotatedOne.transform.eulerAngles;
			// Shifts z by 90 so the barrel's range maps onto 0..180. If the step would go to 180
			// or above, z is first set to -89; if below 0, to 89. Rotate then applies the step.
			angles.z+=90;
			angles.z=angles.z%360;
			angles.z+=step;
			if(angles.z>=180){
				angles.z=-89;
				rotatedOne.transform.eulerAngles=angles;
			}else if(angles.z<0){
				angles.z=89;
				rotatedOne.transform.eulerAngles=angles;
			}
			rotatedOne.transform.Rotate(0, 0, step);
		}
	}
	public void StartFire()
	{
		if(LevelLoader.controlPanel.isGamePause)
		{
			return;
		}
		GetComponent<AudioSource>().Play();
	}

	public void Fire(int id)
	{
		if (LevelLoader.controlPanel.isGamePause)
		{
			return;
		}
    bool isEnerge=LevelLoader.controlPanel.fishPool.isEnergeAttack;
    // Each energy shot the player can pay for drains 0.05 from the fish pool's energy.
    if(isEnerge && LevelLoader.money>=cost){
      LevelLoader.controlPanel.fishPool.AddSp(-0.05f);
    }
		// When the player can't pay, auto fire stops and the shop opens with fish generation
		// paused, unless the shop is already showing.
		if(LevelLoader.money<cost)
		{
			autoFire=false;
			MallMoneyScript mall=LevelLoader.controlPanel.mallMoneyScript;
			if (mall.gameObject.activeSelf == false)
			{
        mall.gameObject.SetActive(true);
        pool.GetComponent<FishGenerator>().Pause();
			}
			return;
		}
		LevelLoader.money-=cost;
		Text text=LevelLoader.controlPanel.coinUse;
		// A clone of the template text shows "-cost" and floats toward a random point near the
		// bottom left, then destroys itself.
		text=GameObject.Instantiate(text.gameObject,text.transform.parent).GetComponent<Text>();
		text.text="-"+cost;
		text.gameObject.SetActive(true);
		text.rectTransform.DOMove(new Vector3(UnityEngine.Random.Range(-1.8f,-0.8f),UnityEngine.Random.Range(-3f,-2.8f)),.5f)
		.OnComplete(()=>{
			Destroy(text.gameObject);
		});

    foreach (Transform outter in this.transform)
    {
      if (outter.tag == "BulletOutter")
      {
        string name = "Bullet" + cannonId;
        GameObject go=null;
        var bullet = GetFromPool(name, pool.transform);
        // A new bullet is instantiated only when the pool has none idle.
        if(bullet==null){
          go = Instantiate(bulletPositionObj, outter.position, Quaternion.identity, pool.transform);
          go.SetActive(true);
          bullet=go.GetComponent<Bullet>();
        }
						// Energy bullets get the `energe` effect as a child named "extr", the name
						// Bullet looks up when exploding, with its "energeStay" loop sound
						// enabled.
						if(isEnerge){//电击
							bullet.isEnerge=true;
							bullet.transform.FindChild("Bullet2").gameObject.SetActive(false);
							GameObject go2 = Instantiate(energe,outter.position,Quaternion.identity,bullet.transform);
							go2.name="extr";
              AudioSource[] audios = go2.GetComponents<AudioSource>();
							foreach (var audio in audios)
							{
								if(audio.clip.name=="energeStay"){
									audio.enabled=true;
									break;
								}
							}
							
						}
            
            go=bullet.gameObject;
            go.transform.position = outter.position;
						// Pooled bullets come back switched off, so validity, collider and trigger
						// mode are reset on every shot.
						bullet.valid = true;
						bullet.colli.enabled = true;
						bullet.colli.isTrigger = true;
						go.SetActive(true);
            go.name=name;
            go.transform.eulerAngles = rotatedOne.transform.rotation.eulerAngles;
            bullet.damage=this.cost;
						bullet.score = textScore;
						bullet.bulletSpeed=bulletSpeed;
						bullet.cannon=this;
            // Speed-based, so `bulletSpeed` is units per second; the tween is stored on the bullet
            // so Bullet can slow, kill or replace it.
            var tv = go.transform.DOMove(bulletTarget.transform.position, bulletSpeed).
            SetEase(Ease.Linear).OnComplete(()=>{
							PutIntoPool(bullet);
            }).SetSpeedBased(true);  
						bullet.tweener=tv;
      }
    }
  }
}
