/*
 * Holds one fish-spawn entry parsed from text: which fish, how many, the path, the start time, the
 * spawn intervals and the speeds. LoadNormal reads one comma-separated record with a single fish,
 * interval and speed. LoadRandom reads five ';'-separated sections whose lists may hold several
 * values each, and it always sets pathId to 0.
 */
using System;
using UnityEngine;

public class RefreshFishTimeDatum {

    public float timeStart { get; private set; }
    public int count { get; private set; }
    public float[] timePeriod { get; private set; }
    public string[] fishNames { get; private set; }
    public float[] speed { get; private set; }
    public int pathId { get; private set; }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    internal void LoadNormal(string node)
    {
        //fishId,fishCount,pathId,timeStart,timePeriod,speed
        string[] f = node.Split(',');
        // Single-valued fields are still wrapped in one-element arrays, so both loaders give
        // callers the same array shape.
        fishNames = new string[]{ f[0] };
        count = int.Parse(f[1]);
        pathId = int.Parse(f[2]);
        timeStart = float.Parse(f[3]);
        timePeriod = new float[]{ float.Parse(f[4]) };
        speed = new float[] { float.Parse(f[5]) };
    }

    internal void LoadRandom(string node)
    {
        // Section order differs from LoadNormal: start time comes before count. The sample below
        // gives fishNames {49,50,51}, timeStart 50, count 3, timePeriod {2,3,4} and speed {4,5,6}.
        string[] t = node.Split(';');

        //49,50,51;50;3;2,3,4;4,5,6
        fishNames = t[0].Split(',');
        timeStart = float.Parse(t[1]);
        count = int.Parse(t[2]);
        pathId = 0;
        string[] f = t[3].Split(',');
        timePeriod = new float[f.Length];
        for (int i = 0; i < f.Length; i++)
        {
            timePeriod[i] = float.Parse(f[i]);
        }
        string[] s = t[4].Split(',');
        speed = new float[s.Length];
        for (int i = 0; i < s.Length; i++)
        {
            speed[i] = float.Parse(s[i]);
        }
    }
}
