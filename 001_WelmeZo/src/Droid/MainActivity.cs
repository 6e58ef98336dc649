/*
 * Boots the game as the Android launcher activity. On creation it checks Play Services,
 * initializes Xamarin.Forms and opens any web link carried in the launch intent. It then requests
 * location and Bluetooth permissions and puts the platform motion sensor, audio player and
 * Bluetooth adapter into the shared GlobalVariables and App state, which the lifecycle overrides
 * later use. The CocosSharp view from the layout hands itself to GameController once its
 * ViewCreated event fires. Around pause and resume the sensor updates, music and control layer are
 * stopped and restarted, and OnDestroy releases the Bluetooth adapter before ending the process.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;

using Android.Graphics;

using CocosSharp;

using Android;
using Android.Bluetooth;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Android.Content;
using Android.Gms.Common;
using WelmeZo;
using Xamarin.Forms;

namespace WelmeZo.Droid
{
    /// <summary>
    /// The activity is fixed to landscape, and keyboard configuration changes are handled without
    /// recreating it.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@mipmap/icon", Theme = "@style/Theme.Splash",
        ScreenOrientation = ScreenOrientation.Landscape,
              ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Set from the layout in OnCreate and replaced by the event sender in LoadGame;
        /// OnWindowFocusChanged uses it without a null check.
        /// </summary>
        CCGameView gameView;
        /// <summary>
        /// Request codes passed to RequestPermissions so the location and Bluetooth requests can be
        /// told apart in their results.
        /// </summary>
        const int RequestLocationId = 0;
        const int RequestBluetoothID = 1;

        /// <summary>
        /// Both location permissions are requested together, but only fine location is checked
        /// before asking.
        /// </summary>
        readonly string[] PermissionsLocation = {
                    Manifest.Permission.AccessCoarseLocation,
                    Manifest.Permission.AccessFineLocation};

        readonly string[] BluetoothPermission = {
            Manifest.Permission.Bluetooth,
            Manifest.Permission.BluetoothAdmin };

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IsPlayServicesAvailable();
            // Forms must be initialized before ProcessNotificationClicked, which opens links
            // through Xamarin.Forms Device.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            ProcessNotificationClicked();


            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.KeepScreenOn);
           



            // Permission requests are asynchronous, so setup below continues whether or not the
            // user grants them.
            GetLocationCompatAsync();
            GetBluetoothPermission();
            // Created here because OnResume and OnPause call it without a null check, and OnResume
            // always follows OnCreate.
            GlobalVariables.imu = new IMUControl_Android(
                (Android.Hardware.SensorManager)GetSystemService(Context.SensorService));

            GlobalVariables.AudioEngine = new AudioPlayer_Android(this.ApplicationContext);

            App.SetAdapter(new Bluetooth_Android_Native(BluetoothAdapter.DefaultAdapter, Android.App.Application.Context, this));

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            gameView = FindViewById<CCGameView>(Resource.Id.GameView);
            gameView.SetZOrderOnTop(true);
            // LoadGame runs only once the view reports that its rendering context exists, not
            // during OnCreate.
            gameView.ViewCreated += LoadGame;

            gameView.Holder.SetFormat(Format.Transparent);
            gameView.SetBackgroundColor(new Android.Graphics.Color(255, 0, 255, 0));

            var IWindowManager = Android.App.Application.Context.GetSystemService(WindowService).JavaCast<IWindowManager>();
            var point = new Android.Graphics.Point();
            // GetRealSize includes the areas used by system bars, matching the immersive
            // full-screen mode set on focus; a 1920x1080 landscape screen gives X=1920, Y=1080.
            IWindowManager.DefaultDisplay.GetRealSize(point);

            GlobalVariables.CurrentWidth = point.X;
            GlobalVariables.CurrentHeight = point.Y;

           


            GlobalVariables.Activity = this;
        }

        void GetLocationCompatAsync()
        {
            // If fine location is already granted, no request is made for either location
            // permission.
            var locationPermissionGranted =
            (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted);

            if (locationPermissionGranted)
            {
                return;
            }

            // The rationale result is discarded, so the request is always made directly.
            ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessFineLocation);

            ActivityCompat.RequestPermissions(this, PermissionsLocation, RequestLocationId);
        }

        void GetBluetoothPermission()
        {
            // Only the Bluetooth permission is checked; if it is granted, Bluetooth admin is not
            // requested either.
            var bluetoothPermissionGranted =
            (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Bluetooth)
                == Android.Content.PM.Permission.Granted);

            if (bluetoothPermissionGranted)
            {
                return;
            }

            ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Bluetooth);

            ActivityCompat.RequestPermissions(this, BluetoothPermission, RequestBluetoothID);
        }

       


        protected override void OnResume()
        {
            base.OnResume();

            // Initiate IMU
            GlobalVariables.imu.StartUpdatesWithMotionType(MotionDataType.DeviceMotion);

            GlobalVariables.AudioEngine.RestoreBackgroundMusic();

            if (GlobalVariables.ControlScreenLayer != null)
            {
                GlobalVariables.ControlScreenLayer.ResumeExecution();
            }

            Console.WriteLine("ON RESUME");
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Sensor updates and music stop on every pause and are restarted in OnResume, keeping
            // the two symmetric.
            GlobalVariables.imu.StopUpdatesWithMotionType(MotionDataType.DeviceMotion);
            GlobalVariables.AudioEngine.SuspendBackgroundMusic();

            if (GlobalVariables.ControlScreenLayer != null)
            {
                GlobalVariables.ControlScreenLayer.PauseExecution();
            }

            // The adapter is suspended on pause but is not explicitly resumed in OnResume.
            App.SuspendAdapter();

            Console.WriteLine("ON PAUSE");
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Guarded here, unlike OnPause.
            if (GlobalVariables.imu != null)
                GlobalVariables.imu.StopUpdatesWithMotionType(MotionDataType.DeviceMotion);

            GlobalVariables.AudioEngine.SuspendBackgroundMusic();

            Console.WriteLine("ON STOP");
          
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            Console.WriteLine("ON RESTART");
        }

        protected override void OnDestroy()
        {
            // The adapter is suspended before it is unset, the same order used on pause.
            App.SuspendAdapter();
            App.UnsetAdapter();

            base.OnDestroy();
            Finish();

            // Killing the process also discards all static state in GlobalVariables and App, so
            // the next launch starts fresh.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            Console.WriteLine("ON DESTROY");
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus)
            {
                // The flags are reapplied every time focus returns because the system can clear
                // immersive mode, for example after a dialog; ImmersiveSticky lets swiped-in bars
                // hide again.
                var uiVisibility = (int)gameView.SystemUiVisibility;
                uiVisibility |= (int)SystemUiFlags.LayoutStable;
                uiVisibility |= (int)SystemUiFlags.LayoutHideNavigation;
                uiVisibility |= (int)SystemUiFlags.LayoutFullscreen;
                uiVisibility |= (int)SystemUiFlags.HideNavigation;
                uiVisibility |= (int)SystemUiFlags.Fullscreen;
                uiVisibility |= (int)SystemUiFlags.ImmersiveSticky;
                gameView.SystemUiVisibility = (StatusBarVisibility)uiVisibility;
            }
        }

        public override void OnBackPressed()
        {
            // Back moves the task to the background instead of finishing, so back alone never
            // reaches OnDestroy.
            MoveTaskToBack(true);
        }

        void LoadGame(object sender, EventArgs e)
        {
            // A OpenGL context exists and we can now create and load our game

            gameView = sender as CCGameView;
            // The sender may not be a CCGameView, in which case the game is not initialized.
            if (gameView != null)
            {
                GameController.Initialize(gameView);
            }

        }


        #region CocosSharp_notification

        void ProcessNotificationClicked()
        {
            // Any exception from malformed extras is swallowed so startup continues.
            try
            {
                if (Intent.Extras != null)
                {
                    foreach (var key in Intent.Extras.KeySet())
                    {
                        var value = Intent.Extras.GetString(key);
                    }

                    // Only an absolute http or https URL under the "url" extra is opened; a
                    // relative path or another scheme is ignored.
                    var url = Intent.Extras.GetString("url");
                    Uri uri;
                    if (url != null
                        && Uri.TryCreate(url, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Device.OpenUri(uri);
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        #endregion

        #region CocosSharp_play_service_support

        /// <summary>
        /// Returns true only for Success; OnCreate ignores the result, and the resolvable-error
        /// check result is discarded.
        /// </summary>
        bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);



            if (resultCode != ConnectionResult.Success)
            {
                GoogleApiAvailability.Instance.IsUserResolvableError(resultCode);
                return false;
            }
            else
            {
                return true;
            }

        }


        #endregion
    }
}
