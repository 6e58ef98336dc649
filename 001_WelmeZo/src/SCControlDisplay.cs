/*
 * Shows which shared-control axes a player holds, as a column of icons. AddedToScene creates
 * Throttle, Roll, Pitch and Yaw items and starts them all inactive, which also hides them.
 * UpdateDisplay then turns on the items named in a list and stacks them in list order.
 * AddedToScene must run before UpdateDisplay, since the items are created there.
 */
using CocosSharp;

using System.Collections.Generic;

namespace WelmeZo
{
    public class SCControlDisplay : CCNode
    {
        SCControlDisplayItem ThrottleSprite;

        SCControlDisplayItem RollSprite;

        SCControlDisplayItem PitchSprite;

        SCControlDisplayItem YawSprite;

        public SCControlDisplay()
        {
       
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ThrottleSprite = new SCControlDisplayItem("SHARED CONTROL/icon_throttle_control.png", "Throttle");
            ThrottleSprite.Scale = 0.3f;
            ThrottleSprite.Position = new CCPoint(0, 0);
            AddChild(ThrottleSprite);

            RollSprite = new SCControlDisplayItem("SHARED CONTROL/icon_roll_control.png", "Roll");
            RollSprite.Scale = 0.3f;
            RollSprite.Position = new CCPoint(150, -100);
            AddChild(RollSprite);

            PitchSprite = new SCControlDisplayItem("SHARED CONTROL/icon_pitch_control.png", "Pitch");
            PitchSprite.Scale = 0.3f;
            PitchSprite.Position = new CCPoint(300, -200);
            AddChild(PitchSprite);

            YawSprite = new SCControlDisplayItem("SHARED CONTROL/icon_yaw_control.png", "Yaw");
            YawSprite.Scale = 0.3f;
            YawSprite.Position = new CCPoint(450, -300);
            AddChild(YawSprite);

            // The diagonal positions set above only matter until UpdateDisplay moves each item it
            // activates.
            ThrottleSprite.Active = false;
            RollSprite.Active = false;
            PitchSprite.Active = false;
            YawSprite.Active = false;
        }

        /// <summary>
        /// Every item is reset first, so axes dropped from the list disappear. Position follows the
        /// list index: for [Pitch, Yaw], Pitch sits at (0, 0) and Yaw at (0, -100). Types without a
        /// case, such as ActionA and ActionB, are skipped but still use up their index, leaving a
        /// gap. A repeated type ends up at its last index.
        /// </summary>
        public void UpdateDisplay(List<SCControlType> controlList)
        {
            ThrottleSprite.Active = false;
            RollSprite.Active = false;
            PitchSprite.Active = false;
            YawSprite.Active = false;

            for (int i = 0; i < controlList.Count; i++)
            {
                switch (controlList[i])
                {
                    case SCControlType.Throttle:
                        ThrottleSprite.Active = true;
                        ThrottleSprite.Position = new CCPoint(0, -100 * i);
                        break;
                    case SCControlType.Roll:
                        RollSprite.Active = true;
                        RollSprite.Position = new CCPoint(0, -100 * i);
                        break;
                    case SCControlType.Pitch:
                        PitchSprite.Active = true;
                        PitchSprite.Position = new CCPoint(0, -100 * i);
                        break;
                    case SCControlType.Yaw:
                        YawSprite.Active = true;
                        YawSprite.Position = new CCPoint(0, -100 * i);
                        break;
                }
            }
        }
    }
}
