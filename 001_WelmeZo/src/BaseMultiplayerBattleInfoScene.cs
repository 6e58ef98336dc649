/*
 * Lays out the shared battle-information page that the weapon, lives and color pages derive from.
 * AddAssets runs from the base scene's AddedToScene, first building the color picker and titles,
 * then adding a player-colored outline, a weapon circle with two action rows, a lives label and
 * two hidden weapon description panels. Subclasses then reveal one panel and dim the rest. On 4:3
 * and 16:10 screens, AdjustFor16To9 runs afterwards and moves the weapon circle group.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BaseMultiplayerBattleInfoScene : BaseMultiplayerScene
    {
        protected PlayerColorSprite Outline;

        protected CCSprite WeaponCircle;
        protected PlayerColorSprite WeaponCircleOutline;

        protected CCSprite TopActionLogo;
        protected CCLabel TopActionLabel;

        protected CCSprite BottomActionLogo;
        protected CCLabel BottomActionLabel;

        protected CCLabel LivesLabel;

        /// <summary>
        /// These description panels stay hidden until a subclass turns them on, and the machine gun
        /// and chaos rocket panels share one position.
        /// </summary>
        protected CCLabel MachineGunTopLabel;
        protected CCSprite MachineGunSprite;
        protected CCLabel   MachineGunBottomLabel;

        protected CCLabel ChaosRocketTopLabel;
        protected CCSprite ChaosRocketSprite;
        protected CCLabel ChaosRocketBottomLabel;

        public BaseMultiplayerBattleInfoScene()
        {
        }

        protected override void AddAssets()
        {
            // Runs first so the base color picker and name labels exist before this layout is
            // added.
            base.AddAssets();

            Outline = new PlayerColorSprite("MULTIPLAYER/outline battle.png");
            Outline.Position = VisibleBoundsWorldspace.Center;
            Outline.Color = CCColor3B.Red;
            AddChild(Outline);


            WeaponCircle = new CCSprite("MULTIPLAYER GAME/Circle.png");
            // Anchored at its right-middle point, so Position marks the circle's right edge.
            WeaponCircle.AnchorPoint = new CCPoint(1, 0.5f);
            WeaponCircle.Position = new CCPoint(647, 377);

            // Z order -100 draws the circle behind the logos and labels added after it.
            AddChild(WeaponCircle, -100);

            WeaponCircleOutline = new PlayerColorSprite("MULTIPLAYER GAME/Circle glow.png");
            WeaponCircleOutline.AnchorPoint = new CCPoint(1, 0.5f);
            WeaponCircleOutline.Position = WeaponCircle.Position;
            AddChild(WeaponCircleOutline);

            TopActionLogo = new CCSprite("MULTIPLAYER GAME/machineGun.png");
            // The right edge minus half the width is the circle's center, so the logo sits 10
            // units right of center and 55 above it, and the chaos rocket logo mirrors this 55
            // below.
            TopActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2 + 10, 55);
            TopActionLogo.Scale = 0.5f;
            TopActionLogo.Color = CCColor3B.White;
            AddChild(TopActionLogo);

            TopActionLabel = LabelCreator.CreateLabel(AppResources.MachineGun.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            // Right-anchored, so the label text ends 100 units left of the logo's center.
            TopActionLabel.AnchorPoint = new CCPoint(1, 0.5f);
            TopActionLabel.Position = TopActionLogo.Position + new CCPoint(-100, 0);
            AddChild(TopActionLabel);

            BottomActionLogo = new CCSprite("MULTIPLAYER GAME/chaosRocket.png");
            BottomActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2 + 10, -55);
            BottomActionLogo.Scale = 0.5f;
            BottomActionLogo.Color = CCColor3B.White;
            AddChild(BottomActionLogo);

            BottomActionLabel = LabelCreator.CreateLabel(AppResources.ChaosRocket.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            BottomActionLabel.AnchorPoint = new CCPoint(1, 0.5f);
            BottomActionLabel.Position = BottomActionLogo.Position + new CCPoint(-100, 0);
            AddChild(BottomActionLabel);



            //Menu
            LivesLabel = LabelCreator.CreateLabel(AppResources.Lives.ToUpper() + " 20", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            // The caption is the localized lives word followed by a fixed 20.
            LivesLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            LivesLabel.Position = new CCPoint(300, 150);
            AddChild(LivesLabel);

            MachineGunTopLabel = LabelCreator.CreateLabel(AppResources.MachineGun.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20);
            MachineGunTopLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MidY + 150);
            MachineGunTopLabel.Visible = false;
            AddChild(MachineGunTopLabel);

            MachineGunSprite = new CCSprite("MULTIPLAYER GAME/machineGun.png");
            // The sprite sits 75 units under its title and the description another 75 under the
            // sprite, with positions copied once here.
            MachineGunSprite.Position = MachineGunTopLabel.Position + new CCPoint(0, -75);
            MachineGunSprite.Visible = false;
            AddChild(MachineGunSprite);

            // Resource strings hold a literal backslash-n, which is replaced with a real line
            // break so the description spans several lines.
            MachineGunBottomLabel = LabelCreator.CreateLabel(AppResources.MachineGunDescription.Replace("\\n", "\n").ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15);
            MachineGunBottomLabel.Position = MachineGunSprite.Position + new CCPoint(0, -75);
            MachineGunBottomLabel.Visible = false;
            AddChild(MachineGunBottomLabel);


            ChaosRocketTopLabel = LabelCreator.CreateLabel(AppResources.ChaosRocket.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20);
            ChaosRocketTopLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MidY + 150);
            ChaosRocketTopLabel.Visible = false;
            AddChild(ChaosRocketTopLabel);

            ChaosRocketSprite = new CCSprite("MULTIPLAYER GAME/chaosRocket.png");
            ChaosRocketSprite.Position = ChaosRocketTopLabel.Position + new CCPoint(0, -75);
            ChaosRocketSprite.Visible = false;
            AddChild(ChaosRocketSprite);

            ChaosRocketBottomLabel = LabelCreator.CreateLabel(AppResources.ChaosRocketDescription.Replace("\\n", "\n").ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15);
            ChaosRocketBottomLabel.Position = ChaosRocketSprite.Position + new CCPoint(0, -75);
            ChaosRocketBottomLabel.Visible = false;
            AddChild(ChaosRocketBottomLabel);

        }

        protected override void AdjustFor16To9()
        {
            // Must run after AddAssets, because it moves nodes that already exist.
            base.AdjustFor16To9();
            // Dependent positions were copied at creation rather than bound, so each one is
            // recomputed from the new circle position with the offsets used in AddAssets.
            WeaponCircle.Position = new CCPoint(777, 296);

            WeaponCircleOutline.Position = WeaponCircle.Position;
            TopActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2 + 10, 55);
            // Subtracting (100, 0) matches the -100 offset used in AddAssets.
            TopActionLabel.Position = TopActionLogo.Position - new CCPoint(100, 0);
            BottomActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2 + 10,  -55);
            BottomActionLabel.Position = BottomActionLogo.Position - new CCPoint(100, 0);
        }
    }
}
