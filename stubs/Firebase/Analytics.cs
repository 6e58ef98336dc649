// Stand-in for Firebase Analytics (Firebase.Analytics): prints what it would report, one line each.
using System;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        bool enabled = true;

        FirebaseAnalytics() { }
        public static FirebaseAnalytics GetInstance(Android.Content.Context context) => instance;

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
            this.enabled = enabled;
            Console.WriteLine("analytics: collection " + (enabled ? "on" : "off"));
        }

        /// <summary>
        /// Only the event name is printed and the parameters are ignored, whereas Firebase records
        /// the event with its parameters for upload.
        /// </summary>
        public void LogEvent(string name, Android.OS.Bundle parameters)
        {
            if (enabled) Console.WriteLine("analytics: event " + name);
        }

        public void SetCurrentScreen(Android.App.Activity activity, string screenName, string screenClassOverride)
        {
            if (enabled) Console.WriteLine("analytics: screen " + screenName);
        }
    }
}
