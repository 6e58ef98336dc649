/*
 * Drives the left and right drone LEDs through a four-colour cycle, with the right side always one
 * colour ahead of the left.
 */
using CocosSharp;

namespace WelmeZo
{
    public class DiscoLedEffect : LedEffect
    {
        /// <summary>
        /// The two indices start one apart and advance together, so on successive calls the pairs
        /// are Red/Green, Green/Blue, Blue/Magenta, then Magenta/Red.
        /// </summary>
        int Index1 = 0;
        int Index2 = 1;
        readonly CCColor3B[] ColorList = new CCColor3B[] { CCColor3B.Red, CCColor3B.Green, CCColor3B.Blue, CCColor3B.Magenta };
        public DiscoLedEffect() : base()
        {
            SetLifespan();
        }

        public DiscoLedEffect(int lifespanTics) : base()
        {
            SetLifespan(lifespanTics);
        }

        public DiscoLedEffect(float lifespanSeconds) : base()
        {
            SetLifespan(lifespanSeconds);
        }

        protected override void SendLedData()
        {
            DroneDevice.SetLeftDroneLEDToColor(ColorList[Index1]);
            DroneDevice.SetRightDroneLEDToColor(ColorList[Index2]);

            Index1++;
            // Each index wraps back to 0 after the last colour, so both stay inside ColorList.
            Index1 = Index1 < ColorList.Length ? Index1 : 0;

            Index2++;
            Index2 = Index2 < ColorList.Length ? Index2 : 0;

            App.BLEMessage.send_dnb_color();
        }
    }
}
