/*
 * Tutorial scene that explains the colours of the base's charging LED. A BaseCharging sprite
 * blinks its yellow LED, and a legend of five coloured LED icons with text stands 300 points to
 * its right. The scene's own 0.25 s timer blinks the three middle legend rows together. The
 * charger's blink and the legend's blink run on separate timers.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System;

namespace WelmeZo
{
    public class BaseChargingOneBatteryTutorialScene : TutorialScene
    {
        BaseCharging Charger;

        FreeFlightMissionAttribute Led1;
        FreeFlightMissionAttribute Led2;
        FreeFlightMissionAttribute Led3;
        FreeFlightMissionAttribute Led4;
        FreeFlightMissionAttribute Led5;

        /// <summary>
        /// Flips on every tick of ScheduleAnimation. When it is true, the next tick hides the three
        /// middle legend rows. When it is false, the next tick shows them.
        /// </summary>
        bool Phase;

        #region Constructors

        public BaseChargingOneBatteryTutorialScene()
        {

        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.ChargingBatteries.ToUpper();

            Charger = new BaseCharging();
            Charger.Position = VisibleBoundsWorldspace.Center + new CCPoint(-200, 125);
            AddChild(Charger, 0);
            Charger.StartChargingOneAnimation();
            Schedule(ScheduleAnimation, 0.25f);

            AddLedExplain();
        }

        #endregion

        private void AddLedExplain()
        {
            // Vertical gap between legend rows: row n sits n*50 points below the first, so the
            // fifth row is 200 points below it.
            int space = 50;

            Led1 = new FreeFlightMissionAttribute("BASIC/base_charging_1LED.png", AppResources.Waiting.ToUpper(), 15);
            Led1.Position = Charger.Position + new CCPoint(300, 0);
            AddChild(Led1, 0);
            Led1.Color = CCColor3B.Blue;

            Led2 = new FreeFlightMissionAttribute("BASIC/base_charging_1LED.png", "0 - 40%", 15);
            Led2.Position = Led1.Position + new CCPoint(0, -1 * space);
            AddChild(Led2, 0);
            Led2.Color = CCColor3B.Red;

            Led3 = new FreeFlightMissionAttribute("BASIC/base_charging_1LED.png", "40 - 70%", 15);
            Led3.Position = Led1.Position + new CCPoint(0, -2 * space);
            AddChild(Led3, 0);
            Led3.Color = CCColor3B.Yellow;
            // The yellow row starts hidden while the red and green rows start visible. Phase
            // starts false, so the first tick sets all three to full opacity, and from then on
            // they blink in step.
            Led3.Opacity = 0;

            Led4 = new FreeFlightMissionAttribute("BASIC/base_charging_1LED.png", "70 - 99%", 15);
            Led4.Position = Led1.Position + new CCPoint(0, -3 * space);
            AddChild(Led4, 0);
            Led4.Color = CCColor3B.Green;

            Led5 = new FreeFlightMissionAttribute("BASIC/base_charging_1LED.png", AppResources.Full.ToUpper(), 15);
            Led5.Position = Led1.Position + new CCPoint(0, -4 * space);
            AddChild(Led5, 0);
            Led5.Color = CCColor3B.Green;
        }

        private void ScheduleAnimation(float delta)
        {
            if (Phase)
            {
                Led2.Opacity = 0;
                Led3.Opacity = 0;
                Led4.Opacity = 0;
            }
            else
            {
                Led2.Opacity = 255;
                Led3.Opacity = 255;
                Led4.Opacity = 255;
            }

            Phase = !Phase;
        }
    }
}
