/*
 * Base for the multiplayer tutorial pages. When added to the scene, it records the player's
 * current color, builds a color picker sprite, the game title and the player name, and on 4:3 and
 * 16:10 screens calls AdjustFor16To9. Subclasses extend AddAssets and AdjustFor16To9, and they can
 * dim children with FadeAllWithException or start a looping color preview with StartColorChange.
 * The preview changes the shared player color only briefly, and the color is restored from
 * OriginalPlayerColor, including when the tutorial window's Next or Previous button is released.
 */
using CocosSharp;
namespace WelmeZo
{
    public class BaseMultiplayerScene : TutorialScene
    {
        protected CCLabel GameNameLabel;
        protected CCLabel PlayerNameLabel;

        protected PlayerColorSprite ColorPickerSprite;
        protected CCSprite ColorPickerBackgroundSprite;

		/// <summary>
		/// Player color captured on entry, which the preview and button handler restore.
		/// </summary>
		private CCColor3B OriginalPlayerColor;

        public BaseMultiplayerScene()
        {
		}

        #region TutorialScene implementation

        protected override void AddedToScene()
		{
			// Captured before anything else runs, so later color swaps can be undone to the entry
			// value.
			OriginalPlayerColor = GlobalVariables.CurrentPlayer.GetColor();
            base.AddedToScene();

            // Virtual, so subclasses add their nodes here after the base scene setup.
            AddAssets();

            ShowFrame = false;


            // Only these two aspect ratios get the alternate positions, and other resolutions keep
            // the AddAssets layout.
            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                AdjustFor16To9();
            }
        }

        #endregion

        protected virtual void AddAssets()
        {
            ColorPickerBackgroundSprite = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_outline");
            ColorPickerBackgroundSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 150, VisibleBoundsWorldspace.MidY + 80);
            ColorPickerBackgroundSprite.Opacity = 200;
            ColorPickerBackgroundSprite.Scale = 0.5f;
            AddChild(ColorPickerBackgroundSprite);


            ColorPickerSprite = new PlayerColorSprite("images/HDGraphic/PickNumberLabel/dron_farba_big.png");
            ColorPickerSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 150, VisibleBoundsWorldspace.MidY + 80);
            ColorPickerSprite.Scale = 0.5f;
            AddChild(ColorPickerSprite);

            GameNameLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.GameName, "fonts/Montserrat-SemiBold.ttf", 45);
            GameNameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            GameNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(GameNameLabel);

            PlayerNameLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.Name, "fonts/Montserrat-SemiBold.ttf", 20);
            PlayerNameLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            PlayerNameLabel.Position = new CCPoint(ColorPickerSprite.PositionX, ColorPickerSprite.PositionY + 130);
            AddChild(PlayerNameLabel);
        }

        protected virtual void AdjustFor16To9()
        {
            
            ColorPickerSprite.Position = new CCPoint(184, 335);
            
            ColorPickerBackgroundSprite.Position = ColorPickerSprite.Position;
            PlayerNameLabel.Position = new CCPoint(ColorPickerSprite.PositionX, ColorPickerSprite.PositionY + 130);
        }

		protected void FadeAllWithException(System.Collections.Generic.List<CCNode> exception = null)
		{
			// Each RGB channel of every direct child not in the list is scaled by 0.6, so 200
			// becomes 120. Repeated calls compound, so two calls leave 0.36, and a null list dims
			// every child.
			float fadeValue = 0.6f;

			foreach(var child in Children){
				if (exception == null || !exception.Contains(child))
				{
					var _c = child.Color;
					child.Color = new CCColor3B((byte)(_c.R * fadeValue), (byte)(_c.G * fadeValue), (byte)(_c.B * fadeValue));
				}
			}
		}

		#region Farba

		protected void StartColorChange(){
            // Both buttons get the handler, so leaving the page either way puts the player color
            // back.
            if(Parent is TutorialWindow){
                var tutorialWindow = Parent as TutorialWindow;
                tutorialWindow.Next.Click_ended += NextClicked;
                tutorialWindow.Previous.Click_ended += NextClicked;
            }
			RepeatForever(GenerateColorSequnece());
		}

		private CCSequence GenerateColorSequnece(){
            
			// The preview color is blue when the entry color is red, and red otherwise.
			var nextColor = OriginalPlayerColor.Equals(CCColor3B.Red) ? CCColor3B.Blue : CCColor3B.Red;


			// The scale-to-1 actions set the timing: 2 s, grey, 0.25 s, alternate color, 2 s,
			// grey, 0.25 s, entry color, so one loop takes 4.5 s.
			var scale01 = new CCScaleTo(0.25f, 1f);
			var scale2 = new CCScaleTo(2f, 1f);

			var changeToBlack = new CCCallFunc(() => {
                // The callbacks skip their work while this scene is not Visible.
                if (Visible)
                {
                    ColorPickerSprite.Color = new CCColor3B(100, 100, 100);
                }
			});
			var changeToOriginalColor = new CCCallFunc(() => {
                if (Visible)
                {
                    GlobalVariables.CurrentPlayer.SetColor(OriginalPlayerColor);
                    ForceColorChange();
                }
			});
			var changeToBlue = new CCCallFunc(() => {
                if (Visible)
                {
                    // Sets the alternate color only long enough for the sprites to read it, then
                    // restores the stored color, so only the displayed sprites change.
                    GlobalVariables.CurrentPlayer.SetColor(nextColor);
                    ForceColorChange();
                    GlobalVariables.CurrentPlayer.SetColor(OriginalPlayerColor);
                }
			});

			return new CCSequence(scale2, changeToBlack, scale01, changeToBlue, scale2, changeToBlack, scale01, changeToOriginalColor);
		}

		private void ForceColorChange(){
			
            // Needs a non-null Parent, and updates each IVariableColor among both the parent's and
            // this scene's direct children.
            foreach (var item in Parent.Children)
			{
				if (item is IVariableColor)
					(item as IVariableColor).UpdatePlayerColor();
			}
			foreach (var item in Children)
			{
				if (item is IVariableColor)
					(item as IVariableColor).UpdatePlayerColor();
			}
		}

        private void NextClicked(object sender, System.EventArgs e)
        {
            // Restores the stored color first, so the window's own ForceColorChange repaints with
            // it.
            GlobalVariables.CurrentPlayer.SetColor(OriginalPlayerColor);
            if (sender is Button)
            {
                var button = sender as Button;
                if (button.Parent is TutorialWindow)
                {
                    var tutorialWindow = button.Parent as TutorialWindow;
                    tutorialWindow.ForceColorChange();
                }
            }
        }
		#endregion
    }
}
