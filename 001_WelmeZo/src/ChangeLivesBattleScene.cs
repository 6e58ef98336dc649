/*
 * Lives setup battle page that retitles the screen and dims every node except the title and the
 * lives label.
 */
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChangeLivesBattleScene : BaseMultiplayerBattleInfoScene
    {
        public ChangeLivesBattleScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            GameNameLabel.Text = AppResources.SetupLives.ToUpper();
            var exceptions = new List<CocosSharp.CCNode> { GameNameLabel, LivesLabel };
            FadeAllWithException(exceptions);
        }
    }
}
