/*
 * Plays a looping auto-takeoff demo: a finger slides toward the takeoff button, the button dims as
 * if pressed, and a drone seen from behind climbs while bobbing. AddedToScene builds the sprites
 * once, runs one cycle at once, then schedules RunAnimation every 2.8 seconds. Each cycle resets
 * positions in Stage0, moves the finger in Stage1 over the first 30% of the cycle, and starts
 * Stage2 after that delay. On the 16x10 and 19.5x9 resolutions the layout is lowered and the climb
 * shortened in every stage, so coordinates here must stay in step with those in the stages.
 */
namespace WelmeZo
{
    using CocosSharp;
    using WelmeZo.Localization.Resx;
    using Xamarin.Forms;

    public class AutoAltitudeTakeoffScene : TutorialScene
    {
        protected CCSprite AutoStartButton;
        protected CCSprite Finger;
        protected CCSprite StartLine;
        protected CCSprite DroneSide;

        protected override void AddedToScene()
        {
            this.Label.Text = AppResources.Autotakeoff.ToUpper();

            this.AutoStartButton = new CCSprite("TUTORIALS/Controls/Takeoff Button.png");
            this.AutoStartButton.PositionY = 202;
            this.AutoStartButton.PositionX = this.Bounds.Center.X;
            // Bottom-center anchor, so PositionY 202 is the button's bottom edge.
            this.AutoStartButton.AnchorPoint = new CCPoint(0.5f, 0);
            AddChild(this.AutoStartButton);

            this.Finger = new CCSprite("TUTORIALS/ACADEMY 2/Finger.png");
            // Top-right anchor, so the positions set in Stage0 and Stage1 place the sprite's
            // top-right corner.
            this.Finger.AnchorPoint = new CCPoint(1, 1);
            AddChild(this.Finger);

            this.StartLine = new CCSprite("TUTORIALS/ACADEMY 2/Start line.png");
            this.StartLine.Position = new CCPoint(this.Bounds.Width/2, 340);
            AddChild(this.StartLine);

            if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9){
                AutoStartButton.PositionY -= 60;
                Finger.PositionY -= 60;
                StartLine.PositionY -= 70;
            }

            // Its Y position is set by Stage0, which the RunAnimation call below runs right away.
            this.DroneSide = new CCSprite("TUTORIALS/ACADEMY 2/Drone_BACK.png");
            this.DroneSide.AnchorPoint = new CCPoint(0.5f, 0);
            this.DroneSide.PositionX = this.Bounds.Center.X;
            AddChild(this.DroneSide);
            
            // The scheduled callback passes its elapsed time as the duration, so later cycles last
            // about as long as the 2.8 second interval, like this first one.
            this.RunAnimation(2.8f);
            
            this.Schedule((obj) => {
                this.RunAnimation(obj);
            }, 2.8f);
        }

        protected virtual void RunAnimation(float duration)
        {
            // For 2.8 seconds the finger moves for 0.84 seconds, and Stage2 then gets about 2.8 -
            // 0.84 - 0.5 = 1.46 seconds for the climb, leaving roughly half a second before the
            // next reset.
            float firstPart = duration * 0.3f;

            this.Stage0();
            this.Stage1(firstPart);
            this.ScheduleOnce((obj) => {
                this.Stage2(duration - obj - 0.5f);
            }, firstPart);
        }
        
        protected virtual void Stage0()
        {
            // Re-adding the drone puts it last among the children, so it draws over sprites of the
            // same z-order.
            RemoveChild(DroneSide, true);
            AddChild(DroneSide);
            // Clears the previous cycle's climb and both endless bobbing actions from Stage2;
            // without this they would stack up each cycle.
            this.DroneSide.StopAllActions();
            this.DroneSide.PositionX = this.Bounds.Center.X;
            this.DroneSide.PositionY = 342;
            this.DroneSide.AnchorPoint = new CCPoint(0.5f, 0);
            this.Finger.Position = new CCPoint(this.Bounds.Center.X - 170, 205);
            if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9){
                DroneSide.PositionY -= 70;
                Finger.PositionY -= 80;
            }
            // Restores the button if the reset lands inside Stage2's 0.3 second dim.
            this.AutoStartButton.Opacity = 255;
        }

        protected virtual void Stage1(float duration)
        {
            var spot1 = new CCPoint(this.Bounds.Center.X - 110, 255);
            if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9){
                spot1.Y -= 60;
            }

            // An absolute move, so the finger ends at the same spot each cycle; Stage0 supplies
            // the start point.
            var move1 = new CCMoveTo(duration, spot1);

            this.Finger.AddAction(new CCEaseSineInOut(move1));
        }

        protected virtual void Stage2(float duration)
        {
            // Dims the button to 155 for 0.3 seconds to suggest a press.
            this.AutoStartButton.Opacity = 155;
            this.ScheduleOnce((obj) =>
            {
                this.AutoStartButton.Opacity = 255;
            }, 0.3f);

            if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9){
                this.DroneSide.AddAction(
                    new CCEaseSineIn(new CCMoveBy(duration, new CCPoint(0, 160)))
                );
            }
            else{
                this.DroneSide.AddAction(
                    new CCEaseSineIn(new CCMoveBy(duration, new CCPoint(0, 220)))
                );
            }

            CCEaseSineInOut move1 = new CCEaseSineInOut(new CCMoveBy(0.6f, new CCPoint(0, 10)));
            CCEaseSineInOut move2 = new CCEaseSineInOut(new CCMoveBy(0.8f, new CCPoint(17, 0)));


            // Both loops run alongside the climb because MoveBy is relative: a 10-point vertical
            // bob of 0.6 seconds each way and a 17-point sway of 0.8 seconds each way. They only
            // stop when Stage0 calls StopAllActions.
            this.DroneSide.RepeatForever(new CCSequence(move1, move1.Reverse()));
            this.DroneSide.RepeatForever(new CCSequence(move2, move2.Reverse()));
        }
    }
}
