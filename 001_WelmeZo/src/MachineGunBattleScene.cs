/*
 * Machine gun battle page that retitles the screen as weapons, reveals the machine gun description
 * panel, and dims everything except that panel, the title and the upper action row of the weapon
 * circle.
 */
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class MachineGunBattleScene : BaseMultiplayerBattleInfoScene
    {
        public MachineGunBattleScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            GameNameLabel.Text = AppResources.Weapons.ToUpper();
            
            // The base layout creates this panel hidden.
            MachineGunTopLabel.Visible = true;
            MachineGunSprite.Visible = true;
            MachineGunBottomLabel.Visible = true;

            var exceptions = new System.Collections.Generic.List<CocosSharp.CCNode> { GameNameLabel, 
                MachineGunTopLabel, MachineGunSprite, MachineGunBottomLabel, TopActionLogo, TopActionLabel };
            FadeAllWithException(exceptions);
        }
    }
}
