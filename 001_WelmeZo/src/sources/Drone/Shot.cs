using System.Linq;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// This class represents shots that can be fired from drone or enemies
    /// </summary>
    public class Shot : CCSprite
    {
        /// <summary>
        /// This field represents if player shot
        /// </summary>
        bool playerShot;
        /// <summary>
        /// This field represents damage of shot
        /// </summary>
        public int ShotPower { get; private set; }
        /// <summary>
        /// This field represents speed of shot
        /// </summary>
        float shotSpeed;
        /// <summary>
        /// Constructor for shot, takes params of: image that shot should use, player shot bool (is it from player or enemy) and Shot power (damage)
        /// </summary>
        /// <param name="spriteName"></param>
        /// <param name="newPlayerShot"></param>
        /// <param name="newShotPower"></param>
        public Shot(string spriteName, bool newPlayerShot, int newShotPower) : base(spriteName)
        {
            playerShot = newPlayerShot;
            ShotPower = newShotPower;
            // The speed is in pixels per tick, not scaled by delta, so it is about 900 px/s only
            // while ticks keep up with 0.01 s.
            shotSpeed = 9.0f;
        }
        /// <summary>
        /// This function is called when shot is added to scene. It takes rotation based on player or non player shot and also it schedules shot to fly
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();
            if (playerShot)
                Rotation = 180.0f;
            // This replaces the z order passed to AddChild, so shots always draw at 5.
            this.ZOrder = 5;
            Schedule(ScheduleMove, 0.01f);
        }
        /// <summary>
        /// This function adds movement to shot based on speed set in constructor
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleMove(float delta)
        {
            if (playerShot)
                this.PositionX = this.PositionX + shotSpeed;
            else
                this.PositionX = this.PositionX - shotSpeed;
        }
    }
}
