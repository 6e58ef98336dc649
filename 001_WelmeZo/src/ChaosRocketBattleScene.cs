/*
 * Chaos rocket battle page that retitles the screen as weapons, reveals the chaos rocket
 * description panel, and dims everything except that panel, the title and the lower action row of
 * the weapon circle.
 */
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChaosRocketBattleScene : BaseMultiplayerBattleInfoScene
    {
        public ChaosRocketBattleScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
			GameNameLabel.Text = AppResources.Weapons.ToUpper();

            // The base layout creates this panel hidden.
            ChaosRocketTopLabel.Visible = true;
            ChaosRocketSprite.Visible = true;
            ChaosRocketBottomLabel.Visible = true;


            var exceptions = new System.Collections.Generic.List<CocosSharp.CCNode> { GameNameLabel, ChaosRocketSprite,
                ChaosRocketTopLabel, ChaosRocketBottomLabel, BottomActionLogo, BottomActionLabel };
            FadeAllWithException(exceptions);
        }
    }
}
