/*
 * Android vibration service registered as the IVibration dependency. The system vibrator is
 * fetched once, and each call vibrates for the given milliseconds, 250 by default.
 */
using WelmeZo.Droid;
using Android.App;
using Android.OS;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeZo.Droid.Vibration_Android))]
namespace WelmeZo.Droid
{
    public class Vibration_Android : IVibration
    {
        Vibrator VibratorService;
        public Vibration_Android()
        {
            VibratorService = (Vibrator)Android.App.Application.Context.GetSystemService(Android.App.Application.VibratorService);
        }

        public void Vibrate(long millis = 250)
        {
			// If no vibrator service was returned, calls do nothing.
			if (VibratorService != null)
			{
				VibratorService.Vibrate(millis);
			}
        }
    }
}
