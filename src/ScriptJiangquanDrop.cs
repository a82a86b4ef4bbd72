/*
 * Plays a reward drop animation that pauses the fish pool while it runs. An animation event calls
 * SetDisable at the end, which hides the object, shows the updated LevelLoader.jiangquan in the
 * control panel and resumes the pool.
 */
using UnityEngine;

public class ScriptJiangquanDrop : MonoBehaviour {

    private Animation animat;

	// Use this for initialization
	void Start () {
        animat = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    protected void OnEnable()
    {
        if(LevelLoader.controlPanel != null && LevelLoader.controlPanel.fishPool != null )
            LevelLoader.controlPanel.fishPool.Pause();
        // OnEnable can run before Start on the first activation, so the Animation component is
        // fetched here if Start hasn't set it yet.
        if(animat == null)
            animat = GetComponent<Animation>();
        animat.Play();
    }
    //动画调用
    public void SetDisable()
    {
        this.gameObject.SetActive(false);
        if(LevelLoader.controlPanel != null && LevelLoader.controlPanel.inGameJiangquan != null && LevelLoader.controlPanel.fishPool != null)
        {
            LevelLoader.controlPanel.inGameJiangquan.text = LevelLoader.jiangquan + string.Empty;
            LevelLoader.controlPanel.fishPool.Resume();
        }
    }

}
