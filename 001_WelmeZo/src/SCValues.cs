/*
 * Holds the latest shared control values and returns each axis to neutral when it goes stale.
 * Every write to Roll, Pitch or Yaw restarts that axis's stopwatch. A 100 ms timer resets an axis
 * to 127 once more than 500 ms pass without a write. The action flags act as triggers: setting one
 * to true runs the attached action at once and clears the flag.
 */
using System;
using System.Diagnostics;
using System.Timers;

namespace WelmeZo
{
	public class SCValues : IDisposable
	{
		const int MAX_DELAY = 500;
        const byte DEFAULT_VALUE = 127;

        /// <summary>
        /// Each stopwatch first starts on its axis's first write. Until then ElapsedMilliseconds
        /// stays 0, so an axis that was never written keeps its default.
        /// </summary>
        Stopwatch RollStopwach = new Stopwatch();
		byte _roll = DEFAULT_VALUE;
		public byte Roll { get { return _roll; } set { _roll = value; RollStopwach.Restart(); } }

		Stopwatch PitchStopwatch = new Stopwatch();
		byte _pitch = DEFAULT_VALUE;
		public byte Pitch { get { return _pitch; } set { _pitch = value; PitchStopwatch.Restart(); } }

		Stopwatch YawStopwatch = new Stopwatch();
		/// <summary>
		/// Yaw is stored as a short, while roll and pitch are bytes.
		/// </summary>
		short _yaw = DEFAULT_VALUE;
		public short Yaw { get { return _yaw; } set { _yaw = value; YawStopwatch.Restart(); } }

		public Action ActionA { get; set; }
		bool _actionAInvoked;
		public bool ActionAInvoked
		{
			get
			{
				return _actionAInvoked;
			}
			set
			{
				_actionAInvoked = value;
				// Only true triggers the action, so the getter reads false again once the action
				// has run.
				if (value)
				{
					ActionA?.Invoke();
					_actionAInvoked = false;
				}
			}
		}

		public Action ActionB { get; set; }
		bool _actionBInvoked;
		public bool ActionBInvoked
		{
			get
			{
				return _actionBInvoked;
			}
			set
			{
				_actionBInvoked = value;
				if (value)
				{
					ActionB?.Invoke();
					_actionBInvoked = false;
				}
			}
		}

		System.Timers.Timer DefaultValueTimer;

		public SCValues()
		{
			DefaultValueTimer = new System.Timers.Timer(100);
			DefaultValueTimer.Elapsed += DefaultValueElapsed;
			DefaultValueTimer.AutoReset = true;
			DefaultValueTimer.Start();
		}

		/// <summary>
		/// For example, roll last written 600 ms ago at 140 is reset to 127. The reset goes through
		/// the setter and restarts the stopwatch, and the inequality check keeps a neutral axis
		/// from being rewritten on every tick.
		/// </summary>
		void DefaultValueElapsed(object sender, ElapsedEventArgs e)
		{
			if (RollStopwach.ElapsedMilliseconds > MAX_DELAY && Roll != DEFAULT_VALUE)
			{
				Roll = DEFAULT_VALUE;
			}

			if (PitchStopwatch.ElapsedMilliseconds > MAX_DELAY && Pitch != DEFAULT_VALUE)
			{
				Pitch = DEFAULT_VALUE;
			}

			if (YawStopwatch.ElapsedMilliseconds > MAX_DELAY && Yaw != DEFAULT_VALUE)
			{
				Yaw = DEFAULT_VALUE;
			}
		}

		/// <summary>
		/// The timer is unhooked before it is disposed so no reset runs against the cleared
		/// stopwatches.
		/// </summary>
		public void Dispose()
		{
			if (DefaultValueTimer != null)
			{
				DefaultValueTimer.Stop();
				DefaultValueTimer.Elapsed -= DefaultValueElapsed;
				DefaultValueTimer.Dispose();
				DefaultValueTimer = null;
			}

			RollStopwach?.Stop();
			RollStopwach = null;
			PitchStopwatch?.Stop();
			PitchStopwatch = null;
			YawStopwatch?.Stop();
			YawStopwatch = null;
		}
	}
}
