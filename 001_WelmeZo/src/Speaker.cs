/*
 * Speaks text through the platform text-to-speech service when sound effects are on. It skips a
 * repeat of the same line within 2 seconds.
 */
using System;
using Xamarin.Forms;

namespace WelmeZo
{
    public static class Speaker
    {
        private static string LastLine;
        private static DateTime LastTime;
        private const int SECOND_TIMEOUT = 2;

        public static void speak(string text)
        {
            if (LastLine == text)
            {
                if ((DateTime.Now - LastTime).TotalSeconds < SECOND_TIMEOUT)
                {
                    return;
                }
            }

            if (GlobalVariables.AudioEngine.EffectsOn)
            {
                DependencyService.Get<ITextToSpeech>().Speak(text);
                // The last line and time are recorded only when speech happened. A line suppressed
                // while effects were off is therefore spoken as soon as they are back on.
                LastLine = text;
                LastTime = DateTime.Now;
            }
        }
    }
}
