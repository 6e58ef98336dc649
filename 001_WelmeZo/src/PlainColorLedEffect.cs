/*
 * Holds the drone at one fixed color, either for a lifespan in seconds or, with the color-only
 * constructor, until another effect replaces it.
 */
using CocosSharp;

namespace WelmeZo
{
	public class PlainColorLedEffect : LedEffect
	{
		CCColor3B color;

		public PlainColorLedEffect(float lifespanSeconds, CCColor3B color) : base()
		{
			this.color = color;
			SetLifespan(lifespanSeconds);
		}

		public PlainColorLedEffect(CCColor3B color) : base()
		{
			this.color = color;
			SetLifespan();
		}

		protected override void SendLedData()
		{
			DroneDevice.SetDroneColor(color);
		}

	}
}
