/*
 * Draws a radar in the player's colour with a ball that follows device tilt. Every 0.05 seconds
 * the ball moves to an offset from the centre, built from GlobalVariables raw readings. The roll
 * and pitch overlays stay hidden until a caller enables them. A disabled axis holds the ball at 0
 * on that axis.
 */
using CocosSharp;

namespace WelmeZo
{
    public class DirectionIndicator : CCNode
    {
        PlayerColorSprite RadarSprite;

        PlayerColorSprite RollSprite;

        PlayerColorSprite PitchSprite;

        CCSprite Ball;

        /// <summary>
        /// Both flags read and write sprite visibility. The sprites are created in AddedToScene, so
        /// the node must be in a scene before these are used.
        /// </summary>
        public bool EnableRoll { get { return RollSprite.Visible; } set { RollSprite.Visible = value; } }

        public bool EnablePitch { get { return PitchSprite.Visible; } set { PitchSprite.Visible = value; } }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            RadarSprite = new PlayerColorSprite("SHARED CONTROL/radar.png");
            RadarSprite.Position = new CCPoint(0, 0);
            AddChild(RadarSprite);

            RollSprite = new PlayerColorSprite("SHARED CONTROL/radar_roll.png");
            RollSprite.Position = new CCPoint(0, 0);
            RollSprite.Visible = false;
            AddChild(RollSprite);

            PitchSprite = new PlayerColorSprite("SHARED CONTROL/radar_pitch.png");
            PitchSprite.Position = new CCPoint(0, 0);
            PitchSprite.Visible = false;
            AddChild(PitchSprite);

            Ball = new CCSprite("images/FirstLog/circle_red.png");
            Ball.Scale = 0.5f;
            Ball.Position = new CCPoint(0, 0);
            AddChild(Ball);

            Schedule(ScheduleIndication, 0.05f);
        }

        private void ScheduleIndication(float delta)
        {
            // Each reading is scaled by 127 and clamped to ±127: 0.5 gives 63.5 and 2.0 gives 127,
            // the radar's radius in ball units.
            float roll = EnableRoll ? (float) Helpers.Clamp(GlobalVariables.RawPitch * 127d, -127d, 127d) : 0;
            float pitch = EnablePitch ? (float) Helpers.Clamp(GlobalVariables.RawRoll * 127d, -127d, 127d) : 0;
	  
            Ball.Position = new CCPoint(roll, pitch);
        }
    }
}
