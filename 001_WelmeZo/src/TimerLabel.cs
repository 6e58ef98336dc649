/*
 * Label that shows a stopwatch reading as minutes:seconds:hundredths. It counts up from zero or,
 * with Increment false, counts down from StartingValue milliseconds. startTimer schedules a redraw
 * about 30 times a second, and a countdown stops itself once its time has run out.
 */
using System;
using System.Diagnostics;
using CocosSharp;

namespace WelmeZo
{
    public class TimerLabel : CCLabel
    {
        Stopwatch TimeStopWatch;

        public int StartingValue { get; set; }

        public bool Started { get; private set; }

        /// <summary>
        /// True counts up; the three-argument constructor leaves StartingValue at 0 and always
        /// counts up.
        /// </summary>
        private bool Inc = true;

        public TimerLabel(string text, string font, float size) : base(text, font, size)
        {
            Inc = true;
            this.Started = false;
            TimeStopWatch = new Stopwatch();
        }

        public TimerLabel(string text, string font, float size, int startingValue, bool Increment) : base(text, font, size)
        {
            StartingValue = startingValue;
            Inc = Increment;
            this.Started = false;
            TimeStopWatch = new Stopwatch();
        }

        public void startTimer()
        {
            TimeStopWatch.Start();
            Started = true;
            this.Schedule(ScheduleTimeRedrawing, 0.033f);
        }

        public void stopTimer()
        {
            TimeStopWatch.Stop();
            this.Text = GetCurrentTimeAsString();
            Started = false;
            this.Unschedule(ScheduleTimeRedrawing);
        }

        public void resetTimer()
        {
            TimeStopWatch.Stop();
            TimeStopWatch.Reset();
            this.Text = GetCurrentTimeAsString();
            this.Unschedule(ScheduleTimeRedrawing);
            Started = false;
        }

        private void ScheduleTimeRedrawing(float delta)
        {
            this.Text = GetCurrentTimeAsString();
            // A countdown stops on the first redraw after elapsed time passes StartingValue; the
            // display is then clamped to 00:00:00.
            if (!Inc && TimeStopWatch.ElapsedMilliseconds > StartingValue)
            {
                stopTimer();
            }
        }

        public string GetCurrentTimeAsString()
        {
            long timeToShow;
            if (Inc)
            {
                timeToShow = TimeStopWatch.ElapsedMilliseconds;
            }else
            {
                timeToShow = TimeStopWatch.ElapsedMilliseconds < StartingValue ? StartingValue - TimeStopWatch.ElapsedMilliseconds : 0;
            }

            // Example: 75,430 ms gives 43 hundredths, 15 s and 1 min, shown as "01:15:43"; a 5,000
            // ms countdown after 1,200 ms shows "00:03:80". Minutes do not wrap.
            var milliseconds = (timeToShow % 1000) / 10;
            var seconds = (timeToShow / 1000) % 60;
            var minutes = ((timeToShow / 1000) / 60);

            return String.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
        }

        public int GetTimeInSeconds()
        {
            // The cast applies to the milliseconds before the division; this reports elapsed
            // seconds even for a countdown.
            return (int)TimeStopWatch.ElapsedMilliseconds / 1000;
        }

        public long GetElapsedTime()
        {
            if (Inc)
            {
                return (long)TimeStopWatch.ElapsedMilliseconds;
            }
            // Countdown timers report 0 here; Time gives their remaining milliseconds.
            return 0;
        }

        public int Time
        {
            get
            {
                if (Inc)
                {
                    return (int)TimeStopWatch.ElapsedMilliseconds;
                }
                else
                {
                    long timeToShow = TimeStopWatch.ElapsedMilliseconds < StartingValue ? StartingValue - TimeStopWatch.ElapsedMilliseconds : 0;
                    return (int)timeToShow;
                }
            }
        }

        /// <summary>
        /// "new" hides the base method, so the stopwatch pauses only when this is called through a
        /// TimerLabel reference.
        /// </summary>
        public new void Pause()
        {
            base.Pause();
            TimeStopWatch.Stop();
        }

        public new void Resume()
        {
            base.Resume();
            TimeStopWatch.Start();
        }
    }
}
