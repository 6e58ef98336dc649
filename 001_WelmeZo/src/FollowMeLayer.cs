/*
 * Follow-me screen where a vertical-only joystick sets the target distance to the drone, shown on
 * a rotated progress bar. While the joystick is touched, joystickChangeDepth runs every 0.2 s.
 * Each run moves the current player's DroneDepth by at most 5 cm, clamps it to 90–300 cm and
 * animates the bar. UpdateDepth instead copies the detected RZ distance into DroneDepth while
 * isFlying is 0. Back closes to ChooseFreerideLayer.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class FollowMeLayer : CameraControlLayer
    {
        #region Fields
        protected Joystick DepthJoystick;
        CCSprite Crosshair;

        CCProgressTimer DepthBar;
        CCSprite DepthBarBackground;

        DetectionModel Detection;

        /// <summary>
        /// Lower depth limit in centimetres; CalculatePercentageDepth maps it to 0%.
        /// </summary>
        int minDepth = 90;//cm


        /// <summary>
        /// Upper depth limit in centimetres, mapped to 100%.
        /// </summary>
        int maxDepth = 300;//cm

        #endregion

        #region Constructors
        public FollowMeLayer(DetectionModel detection)
        {
            Detection = detection;
        }
        #endregion

        #region Methods

        protected override void AddedToScene()
        {
            base.AddedToScene();



            DepthJoystick = new Joystick(true, 127);
            DepthJoystick.EnableY = true;
            DepthJoystick.EnableBidirectionalThrottle = true;
            DepthJoystick.EnableX = false;


            // Touch begin and end on the joystick start and stop the repeating depth change.
            DepthJoystick.TouchListener.OnTouchBegan += scheduleDepthChange;
            DepthJoystick.TouchListener.OnTouchEnded += unscheduleDepthChange;


            DepthJoystick.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MidY);

            AddChild(DepthJoystick, 1000); //ustawienie joystick'a, BoundsWorldspace typu CCRect tworzy prostokąt dookoła widoku gry, analogicznie analizuje się pozostałe.

            DepthJoystick.SetVisible(true);

            Crosshair = new CCSprite("images/APKA DATA/FREE FLIGHT/sight");
            Crosshair.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY);
            AddChild(Crosshair, 50);


            CCPoint depthBarPosition = new CCPoint(VisibleBoundsWorldspace.MaxX - 50, VisibleBoundsWorldspace.MidY - 80);
            DepthBarBackground = new CCSprite("ic-slider-border");
            DepthBarBackground.Position = depthBarPosition;

            DepthBar = new CCProgressTimer("ic-slider-border-fill");
            DepthBar.Type = CCProgressTimerType.Bar;

            // The bar fills along x from its left edge, and the −90 rotation below turns the bar
            // upright.
            DepthBar.Midpoint = new CCPoint(0, 0);
            DepthBar.BarChangeRate = new CCPoint(1, 0);
            // The bar starts at the stored depth rather than at zero.
            DepthBar.Percentage = CalculatePercentageDepth(GlobalVariables.CurrentPlayer.DroneDepth);

            DepthBar.Position = depthBarPosition;
            DepthBar.Rotation = -90;
            DepthBarBackground.Rotation = -90;
            DepthBar.Scale = 0.65f;
            DepthBarBackground.Scale = 0.65f;


            AddChild(DepthBarBackground, 4);
            AddChild(DepthBar, 8);

            // With a dev password set, the border and fill both move 75 down together so they stay
            // aligned.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                DepthBar.PositionY -= 75;
                DepthBarBackground.PositionY -= 75;
            }



        }


        void UpdateDepth(float delta)
        {
            // Only when isFlying is 0 is the detected RZ taken as the depth. The bar animates from
            // the old to the new percentage over delta seconds.
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                GlobalVariables.CurrentPlayer.DroneDepth = (int)Detection.LastDronePosition.RZ;


                float oldPercentage = DepthBar.Percentage;
                float newPercentage = CalculatePercentageDepth(GlobalVariables.CurrentPlayer.DroneDepth);

                CCFiniteTimeAction action = new CCProgressFromTo(delta, oldPercentage, newPercentage);
                DepthBar.AddAction(action);
            }
                
        }




        bool scheduleDepthChange(CCTouch touch, CCEvent touchEvent)
        {

            Schedule(joystickChangeDepth, 0.2f);
            // Returning true claims the touch so the end event reaches unscheduleDepthChange.
            return true; //bezpośrednio inicjuje działanie Joysticka
        }

        void unscheduleDepthChange(CCTouch touch, CCEvent touchEvent) //usuwa połączenie Joysticka kontrolującego Drona.
        {
            Unschedule(joystickChangeDepth);
        }

        void joystickChangeDepth(float delta)
        {

            //odczytuje wartość wychylenia ze zmiennej Joysticka, dzieli ją po 128

            double value = DepthJoystick.GetPositionY(true) / 128d;
            // Subtracting 1 centres the scaled reading, so a reading of 128 gives 0 and leaves the
            // depth unchanged.
            value--;
            // For example, a reading of 192 gives 192/128 − 1 = 0.5, so a depth of 150 becomes
            // (int)(2.5 + 150) = 152. The cast truncates toward zero.
            int newDepth = (int)(5 * value + GlobalVariables.CurrentPlayer.DroneDepth);

            // The clamp keeps a held stick from pushing the depth past 90 or 300.
            newDepth = Helpers.Clamp(newDepth, minDepth, maxDepth);


            GlobalVariables.CurrentPlayer.DroneDepth = newDepth;


            float oldPercentage = DepthBar.Percentage;
            float newPercentage = CalculatePercentageDepth(newDepth);

            // Each tick animates over 0.3 s, which is longer than the 0.2 s tick interval, so
            // animations overlap while the stick is held.
            CCFiniteTimeAction action = new CCProgressFromTo(0.3f, oldPercentage, newPercentage);
            DepthBar.AddAction(action);

        }


        float CalculatePercentageDepth(int depth)
        {
            // For example, depth 195 gives 100 × 105 / 210 = 50%. The integer multiplication
            // happens before the float division.
            return (100 * (depth - minDepth) / (float)(maxDepth - minDepth));
        }
        #endregion


        protected override void HandleBackspaceClickEnded(object sender, EventArgs args)
        {
            CloseLayer(new ChooseFreerideLayer());
        }
    }
}
