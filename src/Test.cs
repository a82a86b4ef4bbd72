using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Sets the walk flag once, after 2 seconds of play, then does nothing more.
/// </summary>
public class Test : MonoBehaviour {

    private float sum = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if(sum < 2)
        {
            // Once sum reaches 2 it stops growing, so this branch runs only once.
            if ((sum += Time.deltaTime) >= 2)
            {
                Debug.Log(" walk = " + GetComponent<Animator>().GetBool("walk"));
                GetComponent<Animator>().SetBool("walk", true);
            }
        }
	}
    
}
