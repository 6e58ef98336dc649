/*
 * The engine is created on the first call and starts asynchronously; that first text is kept and
 * spoken from OnInit once the engine reports success.
 */
using Android.Speech.Tts;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeZo.Droid.TextToSpeech_Android))]
namespace WelmeZo.Droid
{
    // Speaks the game's spoken messages with Android's text-to-speech engine, in the player's language.
    public class TextToSpeech_Android : Java.Lang.Object, ITextToSpeech, TextToSpeech.IOnInitListener
    {
        TextToSpeech Engine;
        bool Ready;
        string PendingText;

        public void Speak(string text)
        {
            if (Engine == null)
            {
                PendingText = text;
                Engine = new TextToSpeech(Android.App.Application.Context, this);
            }
            else if (Ready)
            {
                // Calls that arrive while the engine is still starting are dropped. A ready engine
                // sets the language on every call, and Flush interrupts whatever is being spoken.
                Engine.SetLanguage(new Java.Util.Locale(Language.CurrentLanguageCode));
                Engine.Speak(text, QueueMode.Flush, null, null);
            }
        }

        public void OnInit(OperationResult status)
        {
            Ready = status == OperationResult.Success;
            if (Ready && PendingText != null)
            {
                Speak(PendingText);
                PendingText = null;
            }
        }
    }
}
