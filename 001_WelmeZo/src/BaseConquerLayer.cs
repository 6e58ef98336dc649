/*
 * Runs one base-conquer match on top of BaseConquerLayerBase, turning events from
 * BaseConquerGameLogic into health-bar, sound, LED and voice feedback. A check every 0.2 s starts
 * the logic once the drone reports it is flying. A kill of either the base or the player stops the
 * logic, starts auto landing, and polls until the drone is on the ground before showing
 * BaseConquerFinishedLayer with the result. Reset re-arms the same start check.
 */
using System;
using Android.Content;
using WelmeZo.Localization.Resx;
using System.Timers;
using CocosSharp;

namespace WelmeZo
{
    public class BaseConquerLayer : BaseConquerLayerBase
    {
        BaseConquerGameLogic GameLogic;

        /// <summary>
        /// Set when the drone first flies; the kill handlers ignore events that arrive before it is
        /// set.
        /// </summary>
        bool GameStarted;
        bool Success;

        public BaseConquerLayer(BaseConquerGameInfo gameInfo) : base(gameInfo)
        {
            GameLogic = new BaseConquerGameLogic(gameInfo);
            GameLogic.PlayerHit += PlayerHitEvent;
            GameLogic.BaseKilled += BaseKilledEvent;
            GameLogic.PlayerKilled += PlayerKilledEvent;
        }

        void PlayerHitEvent(object sender, PlayerHitEventArgs e)
        {
            // Damage is applied as a negative change, and the null check covers a hit arriving
            // before the base class has created the bar.
            PlayerHealthBar?.ChangeHealth(-e.Damage);

            DroneDevice.Effect = new HitLedEffect();

            GlobalVariables.AudioEngine.PlaySound("Explosion_2.mp3");
        }

        void BaseKilledEvent(object sender, EventArgs e)
        {
            if (GameStarted)
            {
                GameLogic?.Stop();
                GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
                Speaker.speak("Base killed");
                this.Schedule(ScheduleGameEnd, 0.2f);
                Success = true;
            }
        }

        void PlayerKilledEvent(object sender, EventArgs e)
        {
            if (GameStarted)
            {
                GameLogic?.Stop();
                GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
                // Set only on a player death; ScheduleGameEnd puts it back to 0 after landing.
                App.BLEMessage.YawNitro = 230;
                Speaker.speak("Player died");
                this.Schedule(ScheduleGameEnd, 0.2f);
                Success = false;
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            this.Schedule(ScheduleGameStartCheck, 0.2f);
        }

        void ScheduleGameStartCheck(float delta)
        {
            if (!GameStarted && App.BLEMessage.MwGui.isFlying == 1)
            {
                GameStarted = true;
                GameLogic.Start();

                // Unscheduling stops the poll so that Start runs only once per round.
                Unschedule(ScheduleGameStartCheck);
            }
        }

        void ScheduleGameEnd(float delta)
        {
            // Waits for the landing that a kill handler started before it shows the result.
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                App.BLEMessage.YawNitro = 0;
                AddChild(new BaseConquerFinishedLayer(GameInfo, Success));
                Unschedule(ScheduleGameEnd);
            }
        }

        protected override void HandleHeavyShotClick(object sender, EventArgs e)
        {
            GameLogic?.ShootHeavyShot();
        }

        protected override void HandleLightShotClick(object sender, EventArgs e)
        {
            GameLogic?.ShootLightShot();
        }

        public override void Reset()
        {
            Success = false;
            PlayerHealthBar?.Reset();
            GameLogic?.Reset();
            GameStarted = false;
            // Re-arms the start poll that ScheduleGameStartCheck removed when the round began.
            Schedule(ScheduleGameStartCheck, 0.2f);
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are detached before the logic is disposed, and clearing the reference
            // turns the later ?. calls into no-ops.
            if (GameLogic != null)
            {
                GameLogic.PlayerHit -= PlayerHitEvent;
                GameLogic.BaseKilled -= BaseKilledEvent;
                GameLogic.PlayerKilled -= PlayerKilledEvent;
                GameLogic.Dispose();
                GameLogic = null;
            }

            base.Dispose(disposing);
        }
    }
}
