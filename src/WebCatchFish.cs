using UnityEngine;
using DG.Tweening;

public class WebCatchFish : MonoBehaviour {

	// Use this for initialization
	void Start () {

    }

    // Update is called once per frame
    void Update () {
		
	}

    private void OnTriggerEnter2D(Collider2D coll)
    {
    }


    /// <summary>
    /// Destroy(this) removes only this component, not its GameObject.
    /// </summary>
    public void handleCatchedFishs()
    {
         Destroy(this);
    }
}
