using UnityEngine;

/// <summary>
/// MonoBehaviour whose Start and Update are empty.
/// </summary>
public class EnergeAttack : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
