/*
 * Color-change battle page that retitles the screen, dims everything except the title and color
 * picker, then starts the looping color preview.
 */
using WelmeZo.Localization.Resx;
using System.Collections.Generic;

namespace WelmeZo
{
    public class ChangeColorBattleScene : BaseMultiplayerBattleInfoScene
    {
        public ChangeColorBattleScene()
		{
		}

        protected override void AddedToScene()
        {
            base.AddedToScene();

            GameNameLabel.Text = AppResources.ChangeColor.ToUpper();

            var exceptions = new List<CocosSharp.CCNode> { GameNameLabel, ColorPickerSprite, ColorPickerBackgroundSprite };
            FadeAllWithException(exceptions);

			StartColorChange();
        }
    }
}
