/*
 * Firebase Analytics backend registered as the Xamarin.Forms IAnalytics dependency. One
 * FirebaseAnalytics instance, taken from the application context, handles the collection switch,
 * events and screen names.
 */
using WelmeZo.Droid;
using Firebase.Analytics;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeZo.Droid.Analytics_Android))]
namespace WelmeZo.Droid
{
    public class Analytics_Android : IAnalytics
    {
        FirebaseAnalytics AnalyticsInstance;

        public Analytics_Android()
        {
            AnalyticsInstance = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
        }

        public void SetAnalyticsCollectionEnabled(bool state)
        {
            AnalyticsInstance.SetAnalyticsCollectionEnabled(state);
        }

        public void LogEvent(string name, string value)
        {
            Android.OS.Bundle bundle = new Android.OS.Bundle();
            // The value string is both the bundle key and its value, so each event carries one
            // parameter named after its own value.
            bundle.PutString(value, value);
            AnalyticsInstance.LogEvent(name, bundle);
        }

        public void SetScreenName(string screenName, string screenClass)
        {
            // The screen update is posted to the main thread. It needs GlobalVariables.Activity to
            // hold an Android Activity, or the cast throws there.
            Device.BeginInvokeOnMainThread(() =>
            {
                AnalyticsInstance.SetCurrentScreen((Android.App.Activity)GlobalVariables.Activity, screenName, screenClass);
            });
        }
    }
}
