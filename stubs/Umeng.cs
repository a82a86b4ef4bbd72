// Stand-in for the Umeng analytics SDK: the service is not rebuilt; each event is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public static class GA
    {
        public static void StartLevel(string level) { Debug.Log("analytics: start level " + level); }
        public static void FinishLevel(string level) { Debug.Log("analytics: finish level " + level); }
        public static void FailLevel(string level) { Debug.Log("analytics: fail level " + level); }
        public static void Buy(string item, int amount, double price) { Debug.Log("analytics: buy " + item + " x" + amount + " for " + price); }
        public static void Use(string item, int amount, double price) { Debug.Log("analytics: use " + item + " x" + amount); }
    }

    public static class Analytics
    {
        public static void Event(string eventId, Dictionary<string, string> attributes, int value)
        {
            Debug.Log("analytics: event " + eventId + " " + string.Join(",", attributes) + " " + value);
        }
    }
}
