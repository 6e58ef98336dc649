// Stand-in for Android's sensors, media player and text-to-speech (Android.Hardware, Android.Media, Android.Speech.Tts): tilt set by the host, sound and speech printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Hardware
{
    public enum SensorType { Accelerometer = 1, MagneticField = 2, Orientation = 3, Gyroscope = 4 }
    public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }
    public enum SensorStatus { Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3 }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }
        public SensorType Type { get; }
    }

    public class SensorEvent : Java.Lang.Object
    {
        public Sensor Sensor { get; internal set; }
        public IList<float> Values { get; internal set; }
        public long Timestamp { get; internal set; }
    }

    public interface ISensorEventListener
    {
        void OnSensorChanged(SensorEvent e);
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
    }

    // One phone: its tilt and the registered listeners are static. Events arrive on the UI loop.
    public class SensorManager : Java.Lang.Object
    {
        static readonly Sensor orientation = new Sensor(SensorType.Orientation), accelerometer = new Sensor(SensorType.Accelerometer);
        static readonly List<(ISensorEventListener listener, Sensor sensor)> listeners = new List<(ISensorEventListener, Sensor)>();
        static float pitch, roll;

        public Sensor GetDefaultSensor(SensorType type) =>
            type == SensorType.Orientation ? orientation : type == SensorType.Accelerometer ? accelerometer : null;

        /// <summary>
        /// The rate is ignored and one event for the current tilt is posted at once. Later events
        /// come only from SetTilt, not continuously as Android sends them.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (listener == null || sensor == null) return false;
            lock (listeners)
            {
                if (!listeners.Contains((listener, sensor))) listeners.Add((listener, sensor));
                Deliver(listener, sensor);
            }
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (listeners) listeners.RemoveAll(entry => entry.listener == listener);
        }

        public static void SetTilt(float pitchDegrees, float rollDegrees)
        {
            lock (listeners)
            {
                pitch = pitchDegrees;
                roll = rollDegrees;
                foreach (var (listener, sensor) in listeners) Deliver(listener, sensor);
            }
        }

        // Orientation: {azimuth, pitch, roll} in degrees. Accelerometer: gravity in the phone's axes,
        // x = g cos(pitch) sin(roll), y = -g sin(pitch), z = g cos(pitch) cos(roll) (lying flat: 0, 0, 9.81).
        static void Deliver(ISensorEventListener listener, Sensor sensor)
        {
            double p = pitch * Math.PI / 180, r = roll * Math.PI / 180, g = 9.81;
            var values = sensor.Type == SensorType.Orientation
                ? new[] { 0f, pitch, roll }
                : new[] { (float)(g * Math.Cos(p) * Math.Sin(r)), (float)(-g * Math.Sin(p)), (float)(g * Math.Cos(p) * Math.Cos(r)) };
            var e = new SensorEvent { Sensor = sensor, Values = values, Timestamp = Environment.TickCount64 * 1000000L };
            UiThread.Post(() =>
            {
                bool registered;
                lock (listeners) registered = listeners.Contains((listener, sensor));
                if (registered) listener.OnSensorChanged(e);
            });
        }
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string path;
        bool started;
        int run;

        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }
        public event EventHandler Completion;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) => path = fd.Path;
        public void Prepare() { }
        public void SetVolume(float leftVolume, float rightVolume) { }

        /// <summary>
        /// A non-looping clip ends one second after Start, whatever the file's length. Prepare and
        /// SetVolume do nothing.
        /// </summary>
        public void Start()
        {
            int current;
            lock (this) { started = IsPlaying = true; current = ++run; }
            Console.WriteLine($"media: play {path}" + (Looping ? " (loop)" : ""));
            if (!Looping)
                Task.Delay(1000).ContinueWith(_ => UiThread.Post(() =>
                {
                    lock (this)
                    {
                        if (current != run || !IsPlaying || Looping) return;
                        started = IsPlaying = false;
                    }
                    Completion?.Invoke(this, EventArgs.Empty);
                }));
        }

        public void Pause()
        {
            lock (this) { if (!IsPlaying) return; IsPlaying = false; run++; }
            Console.WriteLine($"media: pause {path}");
        }

        public void Stop()
        {
            lock (this) { if (!started) return; started = IsPlaying = false; run++; }
            Console.WriteLine($"media: stop {path}");
        }

        public void Release()
        {
            lock (this) { started = IsPlaying = false; run++; }
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult { Stopped = -2, Error = -1, Success = 0 }
    public enum QueueMode { Flush = 0, Add = 1 }
    public enum LanguageAvailableResult { NotSupported = -2, MissingData = -1, Available = 0 }

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            // Initialisation always succeeds here and is reported on a later UI pass.
            UiThread.Post(() => listener?.OnInit(OperationResult.Success));
        }

        /// <summary>
        /// Only prints the text and returns Success at once. SetLanguage below reports every locale
        /// as Available.
        /// </summary>
        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Console.WriteLine("tts: " + text);
            return OperationResult.Success;
        }

        public LanguageAvailableResult SetLanguage(Java.Util.Locale locale) => LanguageAvailableResult.Available;
    }
}
