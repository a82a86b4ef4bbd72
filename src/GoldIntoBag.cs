/*
 * Coin effect: after two seconds alive it sets the Animator's die flag every frame. IntoBag flies
 * it to the score text, then removes it and adds 2 to the number in that text.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GoldIntoBag : MonoBehaviour {

    public GameObject score;
	void Start () {
	
	}
	
	// Update is called once per frame
    private float sum = 0;
	void Update () {
        sum += Time.deltaTime;
        if (sum > 2f)
        {
            Debug.Log("DIe state trans");
            GetComponent<Animator>().SetBool("die", true);
        }
	}

    public void IntoBag()
    {
        if (score == null)
        {
            return;
        }
        transform.GetComponent<Animation>().Stop();
        Debug.Log("hellll");
        // Jump power 2, three hops over 0.5 seconds; the score text must hold a plain integer for
        // int.Parse.
        transform.DOJump(score.transform.position, 2, 3, 0.5f).OnComplete(() =>
        {
            // The coin has reached the bag and leaves the scene.
            Destroy(gameObject);
            Text text = score.GetComponent<Text>();
            text.text = "" + (int.Parse(text.text) + 2);
        });
    }
}
