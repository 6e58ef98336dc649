/*
 * Triggers a vibration by passing a fixed 250 to the platform IVibration service.
 */
using Xamarin.Forms;

namespace WelmeZo
{
    public static class AppVibration
    {
        public static void Vibrate()
        {
            DependencyService.Get<IVibration>().Vibrate(250);
        }
    }
}
