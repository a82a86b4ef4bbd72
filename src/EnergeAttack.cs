using UnityEngine;

/// <summary>
/// MonoBehaviour whose Start and Update are empty.
/// </summary>
public class EnergeAttack : MonoBehaviour {
	public EnergeAttack ()
		: base()
    { }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
