/*
 * Slides a status bar with a localized connecting label and a spinning logo down from above the
 * screen, and slides it back up once App.BluetoothLE reports connected. The static IsActive flag
 * and CurrentIndicator reference keep at most one indicator active at a time.
 * GenerateMessageIndicator creates the bar after a 0.1-second delay, and RemoveIndicator hides it
 * early. While shown, the node polls the connection every half second. HideIndicator stops the
 * polling, clears both statics and runs a move followed by self-removal.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ConnectingIndicator : CCNode
    {
        CCSprite BackgroundSprite;
        CCSprite LeftHolderSprite;
        CCSprite LeftHolderLightSprite;
        CCSprite RightHolderSprite;
        CCSprite RightHolderLightSprite;
        CCLabel TextLabel;
        CCSprite LoadingSprite;

        static bool IsActive;
        static ConnectingIndicator CurrentIndicator;

        public ConnectingIndicator()
        {
            
        }


        protected override void AddedToScene()
        {
            base.AddedToScene();



            // The player's colour tints the background and both holder lights.
            CCColor3B c = GlobalVariables.CurrentPlayer.GetColor();

            BackgroundSprite = new CCSprite("images/APKA DATA/POPUP INFO/backlight_new.png");
            BackgroundSprite.Position = ContentSize.Center;
            BackgroundSprite.Color = c;
            AddChild(BackgroundSprite);

            LeftHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder.png");
            AddChild(LeftHolderSprite);

            LeftHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder_light.png");
            LeftHolderLightSprite.Position = LeftHolderSprite.ContentSize.Center;
            LeftHolderLightSprite.Color = c;
            LeftHolderSprite.AddChild(LeftHolderLightSprite);

            RightHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder.png");
            AddChild(RightHolderSprite);

            RightHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder_light.png");
            RightHolderLightSprite.Position = RightHolderSprite.ContentSize.Center;
            RightHolderLightSprite.Color = c;
            RightHolderSprite.AddChild(RightHolderLightSprite);

            TextLabel = LabelCreator.CreateLabel(AppResources.Connecting.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TextLabel.AnchorPoint = new CCPoint(0, .5f);
            AddChild(TextLabel);

            LoadingSprite = new CCSprite("images/APKA DATA/POPUP INFO/loading_logo.png");
            // Spins one full turn counter-clockwise every 2 seconds until the node is removed.
            LoadingSprite.RepeatForever(new CCRotateBy(2f, -360));
            AddChild(LoadingSprite);

            // The background is stretched to fit the label plus 120 units. Example: a 200-wide
            // label and a 400-wide texture give totalWidth 320 and ScaleX 0.8.
            float totalWidth = TextLabel.ContentSize.Width + 80 + 40;
            float origWidth = BackgroundSprite.ContentSize.Width;
            float scaleNumber = totalWidth / origWidth;

            BackgroundSprite.ScaleX = scaleNumber;

            // Continuing the example, the scaled background is 320 wide, so the left-anchored
            // label starts at x = -130 and the spinner sits at -130 + 200 + 40 = 110.
            TextLabel.Position = new CCPoint(-BackgroundSprite.ScaledContentSize.Width/2 + 30, 0);

            LoadingSprite.Position = new CCPoint(TextLabel.PositionX + TextLabel.ContentSize.Width + 40, -3);

            float offset = 13f;

            // Holders sit at the scaled edges, pulled inward by 13 units times the scale: ±(160 -
            // 10.4) = ±149.6 in the example.
            LeftHolderSprite.Position = new CCPoint(-BackgroundSprite.ScaledContentSize.Center.X + offset * scaleNumber, ContentSize.Center.Y);
            RightHolderSprite.Position = new CCPoint(BackgroundSprite.ScaledContentSize.Center.X - offset * scaleNumber, ContentSize.Center.Y);

            // Starts 100 units above the visible top; StartShow moves it to 30 units below the top
            // over 0.75 seconds.
            Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100);

            StartShow();


            Schedule(ScheduleRemove, 0.5f);

        }

        void StartShow()
        {
            float duration = 0.75f;
            CCMoveTo move = new CCMoveTo(duration, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 30));
            RunAction(move);
        }

        void StartHide()
        {
            float duration = 0.75f;
            CCMoveTo move = new CCMoveTo(duration, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100));
            // CCRemoveSelf runs only after the move finishes, so the bar leaves the scene once it
            // is off screen.
            CCSequence seq = new CCSequence(move, new CCRemoveSelf());
            RunAction(seq);
        }

        /// <summary>
        /// Runs every 0.5 seconds on the node's scheduler and does nothing until the connection is
        /// up.
        /// </summary>
        void ScheduleRemove(float delta)
        {
            if (App.BluetoothLE.Connected)
            {
                HideIndicator();
            }
        }

        /// <summary>
        /// IsActive is cleared at once, so a new indicator can be generated while this one is still
        /// sliding away.
        /// </summary>
        void HideIndicator()
        {
            Unschedule(ScheduleRemove);
            IsActive = false;
            CurrentIndicator = null;
            StartHide();
        }


        /// <summary>
        /// IsActive is checked inside the delayed callback. If IndicatorLayer is null, nothing is
        /// added and the flag stays false, so a later call can try again. Z-order int.MaxValue
        /// draws the bar above that layer's other children.
        /// </summary>
        public static void GenerateMessageIndicator()
        {
            GlobalVariables.ControlScreenLayer.ScheduleOnce(obj =>
            {
                if (IsActive)
                {
                    return;
                }


                if (GlobalVariables.IndicatorLayer != null)
                {
                    IsActive = true;
                    GlobalVariables.AudioEngine.PlaySound("statusBarShow.mp3");
                    ConnectingIndicator ind = new ConnectingIndicator();
                    CurrentIndicator = ind;
                    GlobalVariables.IndicatorLayer.AddChild(ind, int.MaxValue);
                }

            }, .1f);
            
        }

        /// <summary>
        /// Does nothing when no indicator is active; otherwise it starts the same hide that a
        /// detected connection triggers.
        /// </summary>
        public static void RemoveIndicator()
        {
            if (IsActive)
            {
                    CurrentIndicator?.HideIndicator();
            }
        }
    }
}
