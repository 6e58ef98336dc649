/*
 * Sprite of a charging base that adds two LED sprites once it enters a scene: a yellow one on the
 * left and a green one on the right. StartChargingOneAnimation then schedules a 0.25 s timer that
 * blinks only the yellow LED. FirstLed is created in AddedToScene, so that must run before the
 * timer first ticks.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BaseCharging : CCSprite
    {
        CCSprite FirstLed;
        CCSprite SecondLed;

        #region Constructors

        public BaseCharging(string file = "BASIC/base_charging.png") : base(file)
        {

        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            FirstLed = new CCSprite("BASIC/base_charging_1LED.png");
            // The LEDs are children, so their positions are in the sprite's own coordinates: 70
            // points either side of its centre.
            FirstLed.Position = new CCPoint(ContentSize.Center.X - 70, ContentSize.Center.Y);
            FirstLed.Color = CCColor3B.Yellow;
            AddChild(FirstLed, 0);

            SecondLed = new CCSprite("BASIC/base_charging_1LED.png");
            SecondLed.Position = new CCPoint(ContentSize.Center.X + 70, ContentSize.Center.Y);
            SecondLed.Color = CCColor3B.Green;
            AddChild(SecondLed, 0);
        }

        #endregion

        public void StartChargingOneAnimation()
        {
            Schedule(ScheduleCharging, 0.25f);
        }

        private void ScheduleCharging(float delta)
        {
            FirstLed.Visible = !FirstLed.Visible;
        }
    }
}
