// Stand-in for the app's Android side (reached through UnityEngine.AndroidJavaClass), which holds the ad,
// billing, share and rating services. It answers through the "SystemNotify" object as the Java side does:
// a video is ready and each one shown reports as watched; billing answers unpaid (no NotifyItemBought)
// unless a test's own call sets AndroidSide.billingPays; share, rate, more games and statistics are logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidSide
    {
        /// <summary>Only a test sets this: the billing stand-in then reports each purchase as bought.</summary>
        public static bool billingPays;
        /// <summary>Whether the video has been reported ready in this process; a test's restart clears it.</summary>
        public static bool reportedReady;
        public static readonly List<string> log = new List<string>();

        internal static void Receive(string method, object[] args)
        {
            string param = args.Length > 0 ? "" + args[0] : "";
            log.Add(method + " " + param);
            Debug.Log("Android side: " + method + " " + param);
            if (!reportedReady)
            {
                reportedReady = true;
                Notify("NotifyVideoReady", "1");
            }
            int code;
            if (method != "saveParam" || !int.TryParse(param, out code))
            {
                return;
            }
            if (code == 8)
            {
                Notify("NotifyVideoWatched", "");
            }
            else if (code > 50 && code < 100 && billingPays)
            {
                Notify("NotifyItemBought", "" + (code - 50));
            }
        }

        static void Notify(string method, string value)
        {
            Engine.nextFrame.Add(() =>
            {
                var go = GameObject.Find("SystemNotify");
                if (go != null)
                {
                    go.SendMessage(method, value);
                }
                else
                {
                    // The Java side answers once the object that takes its reports exists.
                    Notify(method, value);
                }
            });
        }
    }

    public class AndroidJavaObject
    {
        public void CallStatic(string methodName, params object[] args)
        {
            AndroidSide.Receive(methodName, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
