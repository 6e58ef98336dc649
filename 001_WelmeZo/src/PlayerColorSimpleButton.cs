/*
 * A button whose whole sprite takes the current player's control colour, darkens while pressed and
 * switches to the disabled colour when disabled.
 */
using CocosSharp;

namespace WelmeZo
{
    public class PlayerColorSimpleButton : Button , IVariableColor
    {
        public PlayerColorSimpleButton(string file) : base(file)
        {
            // Replaces the inherited touch listener with a new all-at-once listener.
            TouchListener = new CCEventListenerTouchAllAtOnce();
            if (GlobalVariables.CurrentPlayer != null)
                Color = GlobalVariables.CurrentPlayer.GetControlColor();
        }

        public void UpdatePlayerColor()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                Color = GlobalVariables.CurrentPlayer.GetControlColor();
            }
        }

        protected override void ChangeVisualRest()
        {
            if(GlobalVariables.CurrentPlayer != null)
                Color = GlobalVariables.CurrentPlayer.GetControlColor();
        }

        protected override void ChangeVisualPressed()
        {
            // Halves each channel of the current colour, e.g. (200, 100, 50) becomes (100, 50,
            // 25); ChangeVisualRest restores the full colour.
            if (GlobalVariables.CurrentPlayer != null)
                Color = new CCColor3B((byte) (Color.R/2), (byte) (Color.G/ 2), (byte) (Color.B / 2));
        }


        public override void Enable()
        {
            // Unlike the handlers above, Enable and Disable do not check for a player, so
            // CurrentPlayer must be set.
            base.Enable();
            Color = GlobalVariables.CurrentPlayer.GetControlColor();
        }

        public override void Disable()
        {
            base.Disable();
            Color = GlobalVariables.CurrentPlayer.GetDisabledControlColor();
        }

    }
}
