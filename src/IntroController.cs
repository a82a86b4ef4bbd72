/*
 * Animates the intro screen's fish: Start gives each fish an endless closed swim loop through six
 * random screen points, and Click only logs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class IntroController : MonoBehaviour
{
    public GameObject bg;
    public GameObject[] fishs;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < fishs.Length; i++)
        {
            List<Vector3> path = new List<Vector3>();
            path.Add(fishs[i].transform.position);
            // x is a float in [-7, 7); y uses the integer overload, so it is a whole number from
            // -4 to 3.
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            path.Add(new Vector3(Random.Range(-7f, 7f), Random.Range(-4, 4), 0));
            // Ending on the start point closes the loop, so SetLoops(-1) repeats without a jump.
            path.Add(fishs[i].transform.position);
            // With SetSpeedBased, 0.5 is a speed in units per second rather than a duration, so
            // longer paths take longer.
            fishs[i].transform.
               DOPath(path.ToArray(), 0.5f, PathType.CatmullRom,
            PathMode.Sidescroller2D, 10, null).SetLookAt(0.01f)
               .SetLoops(-1).SetRecyclable().SetSpeedBased(true).SetEase(Ease.Linear);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

    void Click()
    {
        Debug.Log("click stroy");
    }
}
