/*
 * Tints a sprite with the current player's control colour when built, when added to a scene and on
 * each UpdatePlayerColor call; the first two need CurrentPlayer set.
 */
using CocosSharp;

namespace WelmeZo
{
    public class PlayerColorSprite : CCSprite, IVariableColor
    {
        public PlayerColorSprite(string file) : base(file) 
        {
            Color = GlobalVariables.CurrentPlayer.GetControlColor();
        }

        public void UpdatePlayerColor()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                Color = GlobalVariables.CurrentPlayer.GetControlColor();
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            Color = GlobalVariables.CurrentPlayer.GetControlColor();
        }
    }
}
