/*
 * Raises TimeoutReached once, when a stopwatch passes a millisecond limit, by polling it from a
 * 100 ms auto-reset System.Timers.Timer. The event fires on the timer's thread-pool thread, so
 * handlers must marshal any UI work. ResetTimeout restarts the stopwatch while polling continues,
 * which pushes the deadline back.
 */
using System;
using System.Diagnostics;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace WelmeZo
{
    public class Timeout :IDisposable
    {
        public event EventHandler TimeoutReached;

        Stopwatch TimeoutStopWatch;
        Timer TimeoutTimer;

		/// <summary>
		/// Limit in milliseconds; it is compared strictly, so a 500 limit fires on the first tick
		/// after more than 500 ms, at roughly 500–600 ms.
		/// </summary>
		long TimeoutTime;

        public Timeout(long timeoutTime)
        {
			TimeoutTime = timeoutTime;

            TimeoutStopWatch = new Stopwatch();

            TimeoutTimer = new Timer(100);
            TimeoutTimer.AutoReset = true;
            TimeoutTimer.Elapsed += TimeoutTimerElapsed;
        }

        public void StartCheckingTimeout()
        {
            TimeoutStopWatch.Restart();
            TimeoutTimer.Start();
        }

        public void StopCheckingTimeout()
        {
            TimeoutStopWatch.Stop();
            TimeoutTimer.Stop();
        }

        public void ResetTimeout()
        {
            // Restarts only the stopwatch, leaving the timer in its current state; after a timeout
            // it does not resume polling.
            TimeoutStopWatch.Restart();
        }

        private void TimeoutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //If Time limit passed then invoke event
			if (TimeoutStopWatch.ElapsedMilliseconds > TimeoutTime)
            {
                // Both are stopped before the event is raised, so it fires once until
                // StartCheckingTimeout runs again.
                TimeoutStopWatch.Stop();
                TimeoutTimer.Stop();
                TimeoutReached?.Invoke(this, new EventArgs());
            }
        }

        public void Dispose()
        {
            if (TimeoutStopWatch != null)
            {
                TimeoutStopWatch.Stop();
                TimeoutStopWatch = null;
            }
            if (TimeoutTimer != null)
            {
                TimeoutTimer.Stop();
                // The handler is detached before disposal so no late tick reaches the disposed
                // stopwatch.
                TimeoutTimer.Elapsed -= TimeoutTimerElapsed;
                TimeoutTimer.Close();
                TimeoutTimer.Dispose();
                TimeoutTimer = null;
            }
        }
    }
}
