// Stand-in for Android's app model, content, OS, network services and Java base types (Android.App, Android.Content with its assets, Android.OS, Android.Net, Android.Runtime, Android.Support.V4, Android.Gms.Common, Java.*): the phone the host plays.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here, unlike Xamarin.Android, where Dispose releases the object's reference
        /// to its Java peer.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Java.IO
{
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) { Path = path; }
        internal string Path { get; }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;
        UUID(Guid value) { this.value = value; }
        public static UUID FromString(string uuid) => new UUID(Guid.Parse(uuid));
        public override bool Equals(object obj) => obj is UUID other && other.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language; }
        public string Language { get; }
        public override string ToString() => Language;
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        /// <summary>
        /// This is a plain C# cast that throws InvalidCastException on any managed type mismatch,
        /// whereas Xamarin.Android's JavaCast checks the underlying Java object and can wrap it as
        /// an interface its managed class lacks.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
        }
    }
}

namespace Android.App
{
    // The UI thread's queue: the host runs RunPending on its UI thread every frame.
    public static class UiThread
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        public static void Post(Action action) => queue.Enqueue(action ?? throw new ArgumentNullException(nameof(action)));
        public static void RunPending()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var action); n--) action();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher;
        public ScreenOrientation ScreenOrientation;
        public ConfigChanges ConfigurationChanges;
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        // The installed app's manifest (AndroidManifest.xml, embedded in the app's assembly); its first activity installs it.
        internal static XElement Manifest = new XElement("manifest");
        internal static void Install(System.Reflection.Assembly app)
        {
            using (var stream = app.GetManifestResourceStream("AndroidManifest.xml"))
                if (stream != null) Manifest = XElement.Load(stream);
        }
    }

    public class Activity : Context
    {
        readonly Dictionary<int, View> views = new Dictionary<int, View>();
        bool stopped;

        protected Activity() { Application.Install(GetType().Assembly); }

        public Intent Intent { get; set; } = new Intent();
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public void PerformCreate(Bundle b) => OnCreate(b);
        public void PerformStart()
        {
            if (stopped) { stopped = false; OnRestart(); }
            OnStart();
        }
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() { stopped = true; OnStop(); }
        public void PerformDestroy() => OnDestroy();
        public void PerformBackPressed() => OnBackPressed();
        public void PerformWindowFocusChanged(bool hasFocus) => OnWindowFocusChanged(hasFocus);

        /// <summary>
        /// Only sets IsFinishing. On Android, finishing also pauses, stops and destroys the
        /// activity; here those callbacks run only when the host calls the Perform methods.
        /// </summary>
        public void Finish() => IsFinishing = true;
        public bool MoveTaskToBack(bool nonRoot) { Console.WriteLine("activity: moved to back"); return true; }
        public void SetContentView(int layoutResID) { }
        /// <summary>
        /// An id with no view of type T yields a new T, which is stored under that id. Android
        /// instead returns null for an id it does not find.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            lock (views)
            {
                if (views.TryGetValue(id, out var view) && view is T found) return found;
                var created = (T)Activator.CreateInstance(typeof(T));
                views[id] = created;
                return created;
            }
        }
        public void RunOnUiThread(Action action) => UiThread.Post(action);
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string SensorService = "sensor", VibratorService = "vibrator", WindowService = "window",
            WifiService = "wifi", ConnectivityService = "connectivity";

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            [SensorService] = new Hardware.SensorManager(),
            [VibratorService] = new Vibrator(),
            [WindowService] = new WindowManager(),
            [WifiService] = new Net.Wifi.WifiManager(),
            [ConnectivityService] = new Net.ConnectivityManager(),
        };

        public Java.Lang.Object GetSystemService(string name) => services.TryGetValue(name, out var service) ? service : null;
        public Context ApplicationContext => Application.Context;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public string PackageName => (string)Application.Manifest.Attribute("package");
    }

    public class Intent : Java.Lang.Object
    {
        public Bundle Extras { get; set; }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's bundled assets; the files themselves are not here, so each opens as an empty asset of its name.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public AssetFileDescriptor OpenFd(string fileName) => new AssetFileDescriptor(new Java.IO.FileDescriptor(fileName));
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor) { FileDescriptor = fileDescriptor; }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset => 0;
        public long Length => 0;
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // The installed app's package, as its manifest declares it.
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = Application.Manifest;
            // Throws InvalidOperationException for any other package name, where Android throws
            // PackageManager.NameNotFoundException. The flags argument is ignored.
            if ((string)manifest.Attribute("package") != packageName) throw new InvalidOperationException("package not installed: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = (string)manifest.Attribute(AndroidNs + "versionName"),
                VersionCode = (int?)manifest.Attribute(AndroidNs + "versionCode") ?? 0 };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags] public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80 }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutString(string key, string value) => values[key ?? ""] = value;
        public string GetString(string key) => values.TryGetValue(key ?? "", out var value) ? value as string : null;
        public ICollection<string> KeySet() => values.Keys;
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        /// <summary>
        /// Only prints; the process keeps running, unlike Android, where this call kills it.
        /// </summary>
        public static void KillProcess(int pid) => Console.WriteLine("process: killed");
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds) => Console.WriteLine($"vibrate: {milliseconds} ms");
    }
}

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always reports a Wi-Fi connection, whatever the real network is.
        /// </summary>
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public string SSID => "\"" + (Environment.GetEnvironmentVariable("WELMEZO_SSID") ?? "WelmeZo") + "\"";
    }

    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => true;
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always returns Granted. RequestPermissions below does nothing, so
        /// OnRequestPermissionsResult is never called as it would be on Android.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) { }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Always returns Success, whatever the device has installed.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
    }
}
