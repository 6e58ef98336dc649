/*
 * Static facade that forwards analytics calls to the IAnalytics implementation that the
 * Xamarin.Forms DependencyService resolves. It looks the service up again on every call, so each
 * platform supplies its own backend.
 */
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

        /// <summary>
        /// Both arguments default to null and are passed through unchanged.
        /// </summary>
        public static void SetScreenName(string screenName = null, string screenClass = null)
        {
			DependencyService.Get<IAnalytics>().SetScreenName(screenName, screenClass);
        }
    }
}
