/*
 * Base for drone LED effects: Tick sends one frame and returns the effect to use next, which
 * callers must keep.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public abstract class LedEffect
	{
		protected int TicksLeft;
		protected bool HasLifespan;

		protected abstract void SendLedData();

		protected virtual void SetLifespan()
		{
			TicksLeft = 1;
			HasLifespan = false;
		}

		protected virtual void SetLifespan(int lifespanTicks)
		{
			TicksLeft = lifespanTicks;
			HasLifespan = true;
		}

		protected virtual void SetLifespan(float lifespanSeconds)
		{
			// A tick counts as 0.1 s, plus one: 0.5 s gives Ceiling(5) + 1 = 6.
			TicksLeft = (int)Math.Ceiling(lifespanSeconds / 0.1f) + 1;
			HasLifespan = true;
		}

		public LedEffect Tick()
		{
			SendLedData();
			if (HasLifespan)
				TicksLeft--;
			// N ticks of lifespan send N + 1 frames before a DefaultLedEffect takes over.
			return (TicksLeft < 0) ? new DefaultLedEffect() : this;
		}
	}
}
