using UnityEngine;

public class GoldAddEvent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /*鱼死掉时 死亡动画最后调用销毁函数*/
    public void DestoryMe()
    {
        // Deactivates the parent rather than this object, so the whole fish or coin root
        // disappears. It is called at the end of the death animation.
        transform.parent.gameObject.SetActive(false);
    }

}
