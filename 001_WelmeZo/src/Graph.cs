/*
 * Each tick a new sample is appended to a rolling list, the oldest are trimmed to what fits the
 * time window, and the single draw node is cleared and redrawn from the list. SetTimeFrame and
 * SetValuesFrame only change the scales the next redraw uses; nothing is drawn until StartUpdates
 * schedules sampling, and StopUpdates keeps the collected samples.
 */
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    // The developer overlay's square plot of the phone's normalised tilt (RawPitch in red, RawRoll in green) over the
    // last seconds of the time frame, sampled every update interval.
    public class Graph : CCNode
    {
        readonly float Size;
        readonly CCDrawNode Plot = new CCDrawNode();
        readonly List<CCPoint> Samples = new List<CCPoint>();
        /// <summary>
        /// Defaults give a 10-unit window and values from -1 to 1.
        /// </summary>
        float TimeMin, TimeMax = 10, ValueMin = -1, ValueMax = 1;

        public Graph(float width)
        {
            Size = width;
            ContentSize = new CCSize(width, width);
            AnchorPoint = CCPoint.Zero;
            AddChild(Plot);
        }

        public void SetTimeFrame(float min, float max)
        {
            TimeMin = min;
            TimeMax = max;
        }

        public void SetValuesFrame(float min, float max)
        {
            ValueMin = min;
            ValueMax = max;
        }

        public void StartUpdates(float interval)
        {
            Schedule(Sample, interval);
        }

        public void StopUpdates()
        {
            Unschedule(Sample);
        }

        void Sample(float delta)
        {
            Samples.Add(new CCPoint(GlobalVariables.RawPitch, GlobalVariables.RawRoll));
            float window = TimeMax - TimeMin;
            // Delta is the time elapsed on this tick, so capacity is recomputed each time: a
            // window of 10 sampled every 0.5 keeps 21 samples.
            int capacity = (int)(window / delta) + 1;
            if (Samples.Count > capacity)
                Samples.RemoveRange(0, Samples.Count - capacity);

            Plot.Clear();
            Plot.DrawRect(new CCRect(0, 0, Size, Size), new CCColor4B(0, 0, 0, 120));
            for (int i = 1; i < Samples.Count; i++)
            {
                // Samples spread over capacity slots, so a list that is not yet full covers only
                // the left part of the square.
                float x0 = Size * (i - 1) / capacity, x1 = Size * i / capacity;
                Plot.DrawLine(new CCPoint(x0, Y(Samples[i - 1].X)), new CCPoint(x1, Y(Samples[i].X)), 1, new CCColor4B(255, 0, 0, 255));
                Plot.DrawLine(new CCPoint(x0, Y(Samples[i - 1].Y)), new CCPoint(x1, Y(Samples[i].Y)), 1, new CCColor4B(0, 255, 0, 255));
            }
        }

        float Y(float value)
        {
            // Clamped values map ValueMin to 0 and ValueMax to Size: with -1..1 and Size 150, a
            // value of 0 lands at 75.
            return Size * (CCMathHelper.Clamp(value, ValueMin, ValueMax) - ValueMin) / (ValueMax - ValueMin);
        }
    }
}
