// The Android host's part for WelmeZo: it creates the activity marked MainLauncher, runs its lifecycle, raises the game
// view's ViewCreated, runs the UI loop at 60 frames a second in real time and reads commands from standard input:
// tap X Y, drag X1 Y1 X2 Y2 [SECONDS], wait SECONDS, tilt PITCH ROLL, hand PITCH ROLL, ir CODE, back, pause, resume, dump, quit.
// Its arguments, KEY=VALUE each, are the extras of the intent that launches the app (a tapped notification's).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Hardware;
using CocosSharp;
using Drone;

namespace WelmeZo.Host
{
    public static class Program
    {
        const float FrameTime = 1f / 60;
        static SimulatedDrone Drone;
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static int Main(string[] args)
        {
            foreach (var setting in new[] { "WELMEZO_BROADCAST", "WELMEZO_SERVER" })
            {
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(setting)))
                    Environment.SetEnvironmentVariable(setting, "127.0.0.1");
            }

            // Android gives every app its documents folder; .NET finds it at $HOME/Documents only when it exists.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));

            // The simulated drone, with the firmware the app carries; WELMEZO_DRONE_ERROR gives it a fault to report (error 185).
            int.TryParse(Environment.GetEnvironmentVariable("WELMEZO_DRONE_ERROR"), out int fault);
            using (var image = new MemoryStream())
            {
                typeof(WelmeZo.App).Assembly.GetManifestResourceStream("WelmeZo.Firmware.DNB_112.bin").CopyTo(image);
                Drone = new SimulatedDrone("DNB000123", image.ToArray(), fault);
            }
            Android.Bluetooth.BluetoothAdapter.Peripherals.Add(Drone);

            var launcher = typeof(WelmeZo.App).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            if (args.Length > 0)
            {
                activity.Intent.Extras = new Android.OS.Bundle();
                foreach (var arg in args)
                    activity.Intent.Extras.PutString(arg.Split('=')[0], arg.Substring(arg.IndexOf('=') + 1));
            }
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            activity.PerformWindowFocusChanged(true);
            var view = activity.FindViewById<CCGameView>(WelmeZo.Droid.Resource.Id.GameView);
            view.RaiseViewCreated();

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var steps = new Queue<Action>();
            var clock = Stopwatch.StartNew();
            double nextFrame = 0, waitUntil = 0;
            bool running = true;
            while (running)
            {
                UiThread.RunPending();
                view.Tick(FrameTime);

                if (steps.Count > 0)
                {
                    steps.Dequeue()();
                }
                else if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    if (lines.TryTake(out var line))
                    {
                        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 0 && !Run(words, activity, view, steps, clock, ref waitUntil))
                            running = false;
                    }
                    else if (lines.IsCompleted)
                    {
                        running = false;
                    }
                }

                nextFrame += FrameTime;
                var sleep = nextFrame - clock.Elapsed.TotalSeconds;
                if (sleep > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }

            activity.PerformPause();
            activity.PerformStop();
            activity.PerformDestroy();
            UiThread.RunPending();
            Console.Out.Flush();
            return 0;
        }

        // Runs one command; false ends the run.
        static bool Run(string[] words, Activity activity, CCGameView view, Queue<Action> steps, Stopwatch clock, ref double waitUntil)
        {
            float F(int i) => float.Parse(words[i], Invariant);
            switch (words[0])
            {
                case "tap":
                    var at = new CCPoint(F(1), F(2));
                    view.TouchBegan(1, at);
                    steps.Enqueue(() => view.TouchEnded(1, at));
                    break;
                case "drag":
                    var from = new CCPoint(F(1), F(2));
                    var to = new CCPoint(F(3), F(4));
                    view.TouchBegan(1, from);
                    for (int i = 1; i <= 10; i++)
                    {
                        var point = from + (to - from) * (i / 10f);
                        steps.Enqueue(() => view.TouchMoved(1, point));
                    }
                    for (int i = 0; i < (words.Length > 5 ? F(5) / FrameTime : 0); i++)
                        steps.Enqueue(() => { }); // the finger held at X2 Y2, a frame each
                    steps.Enqueue(() => view.TouchEnded(1, to));
                    break;
                case "wait":
                    waitUntil = clock.Elapsed.TotalSeconds + F(1);
                    break;
                case "tilt":
                    SensorManager.SetTilt(F(1), F(2));
                    break;
                case "hand":
                    Drone.Hand(F(1), F(2));
                    break;
                case "ir":
                    Drone.Ir(byte.Parse(words[1], Invariant));
                    break;
                case "back":
                    activity.PerformBackPressed();
                    break;
                case "pause":
                    activity.PerformPause();
                    break;
                case "resume":
                    activity.PerformResume();
                    break;
                case "dump":
                    Dump(view.RunningScene, 0);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("host: unknown command " + words[0]);
                    break;
            }
            return true;
        }

        // Prints a visible node and its visible children: type, world position, size, and a label's text or a sprite's image.
        static void Dump(CCNode node, int depth)
        {
            if (node == null || !node.Visible)
                return;
            var box = node.BoundingBoxTransformedToWorld;
            string what = node is CCLabel label ? " \"" + label.Text + "\"" : node is CCSprite sprite && sprite.ImageName != null ? " [" + sprite.ImageName + "]" : "";
            Console.WriteLine(string.Format(Invariant, "{0}{1} ({2:0},{3:0}) {4:0}x{5:0}{6}", new string(' ', depth * 2), node.GetType().Name,
                box.MidX, box.MidY, box.Size.Width, box.Size.Height, what.Replace("\n", "\\n")));
            foreach (var child in node.Children.ToList())
                Dump(child, depth + 1);
        }
    }
}
