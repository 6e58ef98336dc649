/*
 * Builds a card for one virtual enemy. The card is the enemy's texture as a sprite, with three
 * stat bars, a weapon icon and a weapon-name label stacked beneath it. The child nodes are created
 * in AddedToScene, not in the constructor, and the stat values come from the
 * ARVirtualEnemyCharacteristic passed in at construction.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class AREntityDescription : CCSprite
    {
        ARProgressBar Weapon;
        ARProgressBar Shield;
        ARProgressBar Movement;
        CCSprite GunSprite;
        CCLabel GunLabel;
        ARVirtualEnemyCharacteristic EnemyCharacteristic;
        public AREntityDescription(ARVirtualEnemyCharacteristic enemyChar) : base(enemyChar.Texture)
        {
            EnemyCharacteristic = enemyChar;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // Rows step down by 30 from a base of 50, so the bars sit at y 20, -10 and -40, and
            // the gun row sits at -70.
            float step = -30;
            float firstPosition = 50;

            Weapon = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_rocket.png");
            Weapon.Position = new CCPoint(0, firstPosition + step * 1);
            AddChild(Weapon);
            Shield = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_shield.png");
            Shield.Position = new CCPoint(0, firstPosition + step * 2);
            AddChild(Shield);
            Movement = new ARProgressBar("images/APKA DATA/BUTTON ICONS/icon_speed.png");
            Movement.Position = new CCPoint(0, firstPosition + step * 3);
            AddChild(Movement);

            GunSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png");
            GunSprite.Position = new CCPoint(0, firstPosition + step * 4);
            AddChild(GunSprite);

            GunLabel = LabelCreator.CreateLabel(AppResources.LaserGun.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            GunLabel.Scale = 0.5f;
            // A left-middle anchor at x 50 makes the text start just right of the gun icon, on the
            // same row.
            GunLabel.AnchorPoint = new CCPoint(0, 0.5f);
            GunLabel.Position = new CCPoint(50, firstPosition + step * 4);
            AddChild(GunLabel);

            // ARProgressBar creates its timer in its own AddedToScene, so Percentage is assigned
            // only after each bar has been added as a child.
            Weapon.Percentage = EnemyCharacteristic.ShotDamage;
            Shield.Percentage = EnemyCharacteristic.Health;
            // Speed is scaled to a percentage out of 10, so the default of 2 shows as 20 on the
            // bar.
            Movement.Percentage = EnemyCharacteristic.MovementSpeed / 10 * 100;
        }
    }
}
