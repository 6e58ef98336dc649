/*
 * Turns the inherited takeoff demo into an autoland demo. It relabels the scene and swaps the
 * button art, Stage0 starts the drone hovering 220 above the start line, and Stage2 flashes the
 * button and eases the drone down onto the line.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class AutoAltitudeLandScene : AutoAltitudeTakeoffScene
    {
        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.Autoland.ToUpper();
            AutoStartButton.Texture = new CCTexture2D("TUTORIALS/Controls/Land Button.png");
        }

        protected override void Stage0()
        {
            base.Stage0();

            DroneSide.PositionY = StartLine.PositionY + 220;

            var stage0 = new CCEaseSineInOut(new CCMoveBy(0.6f, new CCPoint(0, 10)));
            var stage1 = new CCEaseSineInOut(new CCMoveBy(0.375f, new CCPoint(10, 0)));

            // Both repeating moves run at once on the same sprite, a 10-point vertical bob and a
            // 10-point sideways sway, which together read as hovering.
            DroneSide.RepeatForever(new CCSequence(stage0, stage0.Reverse()));
            DroneSide.RepeatForever(new CCSequence(stage1, stage1.Reverse()));
        }

        protected override void Stage2(float duration)
        {
            // The hover loops are stopped first, or they would keep shifting the drone while it
            // descends.
            DroneSide.StopAllActions();

            AutoStartButton.Opacity = 155;
            // Drops the button to 155 opacity for 0.3 s to show a press.
            ScheduleOnce(obj => AutoStartButton.Opacity = 255, 0.3f);
            DroneSide.AddAction(new CCEaseSineOut(new CCMoveTo(duration, new CCPoint(DroneSide.PositionX, StartLine.PositionY + 2))));
        }
    }
}
