/*
 * Builds two info cards for the alert phase, one for the player and one for the real enemy, each a
 * sprite that creates its children when it enters a scene. The constructor only stores the
 * characteristic object. AddedToScene then lays out icons and progress bars in a column and copies
 * stat values into the bars, so the characteristic must be filled in before the card is added. The
 * player card also reads GlobalVariables.CurrentPlayer for its tint and avatar.
 */
using System;

using CocosSharp;

namespace WelmeZo
{
    public class ARPlayerDescription : CCSprite
    {
        private CCSprite AvatarSprite;
        private ARProgressBar Weapon;
        private ARProgressBar Shield;
        private CCSprite GunSprite;
        private CCLabel GunLabel;

        private ARPlayerCharacteristic PlayerCharacteristic;

        public ARPlayerDescription(ARPlayerCharacteristic playerCharacteristic) : base("images/Log/AvatarGlow.png")
        {
            PlayerCharacteristic = playerCharacteristic;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Tints the glow image with the current player's color; the avatar child is centered
            // on it.
            this.Color = GlobalVariables.CurrentPlayer.GetColor();

            AvatarSprite = new CCSprite(GlobalVariables.CurrentPlayer.Avatar);
            AvatarSprite.Position = this.ContentSize.Center;
            this.AddChild(AvatarSprite);

            // Rows go downward from the sprite's local origin at x = 0, 30 units apart: the weapon
            // bar at y = -30, the shield bar at -60, and the gun icon with its label at -90.
            float step = -30;
            float startY = 0;

            Weapon = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_rocket.png");
            Weapon.Position = new CCPoint(0, startY + step);
            this.AddChild(Weapon);

            Shield = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_shield.png");
            Shield.Position = new CCPoint(0, startY + 2 * step);
            this.AddChild(Shield);

            GunSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png");
            GunSprite.Position = new CCPoint(0, startY + 3 * step);
            this.AddChild(GunSprite);

            GunLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.LaserGun.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            GunLabel.Scale = 0.5f;
            // Anchoring at the left edge keeps the label starting at x = 50, beside the gun icon,
            // whatever the length of the localized text.
            GunLabel.AnchorPoint = new CCPoint(0, 0.5f);
            GunLabel.Position = new CCPoint(50, startY + 3 * step);
            this.AddChild(GunLabel);

            Weapon.Percentage = PlayerCharacteristic.LightShotDamage;
            // Health is halved before display, so a health of 100 fills 50 and 150 fills 75; the
            // weapon bar takes the light shot damage unchanged, e.g. 15.
            Shield.Percentage = PlayerCharacteristic.Health / 2f;
        }
    }

    public class AREnemyDescription : CCSprite
    {
        private ARProgressBar Weapon;
        private ARProgressBar Shield;
        private ARProgressBar Movement;
        private CCSprite GunSprite;
        private CCLabel GunLabel;

        private ARRealEnemyCharacteristic EnemyCharacteristic;

        public AREnemyDescription(ARRealEnemyCharacteristic enemyCharacteristic) : base("images/APKA DATA/ENEMIES/quidron.png")
        {
            EnemyCharacteristic = enemyCharacteristic;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            
            float step = -30;
            // Starting at y = 50 shifts the column up and makes room for a movement row: weapon at
            // 20, shield at -10, movement at -40, gun row at -70.
            float startY = 50;

            Weapon = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_rocket.png");
            Weapon.Position = new CCPoint(0, startY + step);
            this.AddChild(Weapon);

            Shield = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_shield.png");
            Shield.Position = new CCPoint(0, startY + 2 * step);
            this.AddChild(Shield);

            Movement = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_speed.png");
            Movement.Position = new CCPoint(0, startY + 3 * step);
            this.AddChild(Movement);

            GunSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png");
            GunSprite.Position = new CCPoint(0, startY + 4 * step);
            this.AddChild(GunSprite);

            GunLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.LaserGun.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            GunLabel.Scale = 0.5f;
            GunLabel.AnchorPoint = new CCPoint(0, 0.5f);
            GunLabel.Position = new CCPoint(50, startY + 4 * step);
            this.AddChild(GunLabel);

            Weapon.Percentage = EnemyCharacteristic.LighShotDamage;
            Shield.Percentage = EnemyCharacteristic.Health / 2f;
            // Speed is inverted, so slower enemies show a fuller bar: speed 100 gives (200 - 100)
            // / 2 = 50, speed 65 gives 67.5, and a stationary enemy with speed 0 gives 100.
            Movement.Percentage = (200 - EnemyCharacteristic.MovementSpeed) / 2f;
        }
    }
}
