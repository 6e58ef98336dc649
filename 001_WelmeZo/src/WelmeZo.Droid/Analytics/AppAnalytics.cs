using Xamarin.Forms;

namespace WelmeZo
{
    public static class AppAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool state)
        {
            DependencyService.Get<IAnalytics>().SetAnalyticsCollectionEnabled(state);
        }

        public static void LogEvent(string name, string value)
        {
            DependencyService.Get<IAnalytics>().LogEvent(name, value);
        }

        public static void SetScreenName(string screenName, string screenClass)
        {
			DependencyService.Get<IAnalytics>().SetScreenName(screenName, screenClass);
        }
    }
}
