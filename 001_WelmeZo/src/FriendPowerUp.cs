/*
 * A friendly drone built from the same sprites and child layout as the enemy drone, but rotated 90
 * instead of -90, with its shadow offset mirrored and its glow tinted with the current player's
 * color. It has no health, movement or bumper shedding; once added to a parent it spins its
 * propellers and fires a shot every 0.5 seconds, adding each one to the parent and to the caller's
 * shot list.
 */
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class FriendPowerUp : CCSprite
    {
        private DroneBumper LeftBumper;
        private DroneBumper RightBumper;

        public CCSprite DroneShadowSprite;

        private CCSprite PropLTSprite;
        private CCSprite PropRTSprite;
        private CCSprite PropLBSprite;
        private CCSprite PropRBSprite;
        private CCSprite DroneGlowSprite;

        /// <summary>
        /// The caller's list; this class only appends shots to it.
        /// </summary>
        private List<Shot> FriendlyShots;

		private float ShadowMove = 75f;

        public FriendPowerUp(List<Shot> friendlyShots) : base("DroneNoBumper.png")
        {
            FriendlyShots = friendlyShots;
        }

        /// <summary>
        /// Needs a non-null Parent for shooting and a non-null GlobalVariables.CurrentPlayer for
        /// the glow color.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            Scale = 0.48f;
            Rotation = 90;

            var textureCenterX = ContentSize.Width / 2f;
            var textureCenterY = ContentSize.Height / 2f;

            LeftBumper = new DroneBumper("LeftBumper.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY)
            };

            AddChild(LeftBumper);

            RightBumper = new DroneBumper("RightBumper.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY)
            };

            AddChild(RightBumper);

            DroneShadowSprite = new CCSprite("DroneShadow.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY),
                Opacity = 100
            };
            // Drawn beneath the hull at z -100 and shifted 187.5 units right and down in local
            // space, the mirror of the enemy drone's offset.
            AddChild(DroneShadowSprite, -100);
            DroneShadowSprite.Scale = 0.6f;
            DroneShadowSprite.PositionX += 10f * ShadowMove / 4f;
            DroneShadowSprite.PositionY -= 10f * ShadowMove / 4f;

            DroneGlowSprite = new CCSprite("droneglow2.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY),
                Color = GlobalVariables.CurrentPlayer.GetColor()
            };
            AddChild(DroneGlowSprite);

            PropLBSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX - 59, textureCenterY - 57.75f)
            };
            AddChild(PropLBSprite, 1);

            PropLTSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX - 59, textureCenterY + 59.5f)
            };
            AddChild(PropLTSprite, 1);

            PropRBSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX + 58.25f, textureCenterY - 57.75f)
            };
            AddChild(PropRBSprite, 1);

            PropRTSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX + 58.25f, textureCenterY + 58.25f)
            };
            AddChild(PropRTSprite, 1);


            StartRotatingProps();
            StartShooting();
        }

        /// <summary>
        /// One full turn every 0.35 seconds; diagonally opposite props share a direction.
        /// </summary>
        private void StartRotatingProps()
        {
            var rotateRight = new CCRotateBy(0.35f, 360);
            var rotateLeft = new CCRotateBy(0.35f, -360);

            PropLBSprite.RepeatForever(rotateLeft);
            PropLTSprite.RepeatForever(rotateRight);
            PropRBSprite.RepeatForever(rotateRight);
            PropRTSprite.RepeatForever(rotateLeft);
        }

        public void StopRotatingProps()
        {
            PropLBSprite.StopAllActions();
            PropLTSprite.StopAllActions();
            PropRBSprite.StopAllActions();
            PropRTSprite.StopAllActions();
        }

		public void StartShooting()
		{
			Schedule(ScheduleShooting, 0.5f);
		}

		/// <summary>
		/// Fires on every tick with no probability roll, passing true where enemy shots pass false.
		/// The shot takes the drone's parent-space position and is added to the parent so it does
		/// not inherit the drone's rotation or scale.
		/// </summary>
		private void ScheduleShooting(float delta)
		{
			var shot = new Shot("greenshot.png", true, 1)
			{
				Position = Position
			};

			Parent.AddChild(shot);
            FriendlyShots.Add(shot);
        }
    }
}
