using UnityEngine;

public class BulletEnerge : MonoBehaviour {
	/// <summary>
	/// Audio sources assigned in the editor for the looping sound and the end sound.
	/// </summary>
	public AudioSource loopOne;
	public AudioSource dieOne;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
