// Stand-in for the Android bridge (AndroidJavaClass/AndroidJavaObject) for the two Java classes the
// game names: UnityPlayer's currentActivity, and the pay SDK's PaySdkUtils.pay. The pay SDK is not
// here: its stand-in answers every payment unpaid, by handing "<code>,<goodId>,..." to the
// receiver object's handlePayResult, as the SDK messages the game. Only a test's own call may set
// payAnswerCode to 0 (paid).
using System;
using System.Text.Json;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className) { this.className = className; }
        public string className { get; private set; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>The pay SDK's answer code: anything but 0 is unpaid.</summary>
        public static int payAnswerCode = 1;
        /// <summary>The object the pay SDK messages with its answer.</summary>
        public const string payReceiver = "LevelLoader";

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (!className.EndsWith("PaySdkUtils") || methodName != "pay")
                return;
            int goodId = JsonDocument.Parse((string)args[1]).RootElement.GetProperty("goodId").GetInt32();
            Debug.Log("pay SDK stand-in answers " + payAnswerCode + " for good " + goodId);
            GameObject receiver = GameObject.Find(payReceiver);
            if (receiver != null)
                receiver.SendMessage("handlePayResult", payAnswerCode + "," + goodId + ",stand-in");
        }
    }
}
