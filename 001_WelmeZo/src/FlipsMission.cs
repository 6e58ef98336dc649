/*
 * Runs a flip mission that counts flips reported through the shared DroneDevice.FlipDone flag.
 * Each 100 ms progress tick uses up that flag and raises MissionCompleted once FlipCount is
 * reached. SetupMission prepares the control screen before activation. It clears both trick
 * buttons and binds the first trick in the player's list to the bottom button, so the player has a
 * way to trigger a flip.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    [Serializable]
    public class FlipsMission : MissionBase
    {
        public int FlipCount { get; set; }

        [NonSerialized]
        int FlipsDone;

        public override float ProgressPercentage {
            get {
                // Percentage of the required flips done, kept within 0..100. For example, 1 flip
                // of 4 gives 25.
                float p = ((float)FlipsDone / (float)FlipCount) * 100.0f;
                float Percentage = CCMathHelper.Clamp(p, 0, 100);
                return Percentage;
            }
        }

        public FlipsMission()
            : base()
        {
            this.MissionType = MissionType.Flip;
        }

        public override void ActivateMission()
        {
            base.ActivateMission();
            // Clears the flag so that a flip reported before activation is not counted.
            DroneDevice.FlipDone = false;
            FlipsDone = 0;
        }

        protected override void CheckProgress(Object sender, System.Timers.ElapsedEventArgs args)
        {
            base.CheckProgress(sender, args);
            if (DroneDevice.FlipDone && App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1 && !MissionEnded)
            {
                // When the mission needs manual control, a flip made while auto altitude is on is
                // not counted. The flag is still cleared below, so that flip is dropped rather
                // than kept for later.
                if ((ManualRequirement && !GlobalVariables.CurrentPlayer.Autoaltitude) || (!ManualRequirement))
                {
                    FlipsDone++;
                    GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
                }
                // The flag is cleared only inside this block. While the drone is disconnected or
                // not flying, a reported flip stays pending and is counted on the first tick that
                // passes the checks.
                DroneDevice.FlipDone = false;
            }

            if (FlipsDone >= FlipCount && !MissionEnded)
            {
                MissionCompleted(this, new EventArgs());
            }
        }

        public override void SetupMission()
        {
            base.SetupMission();

            // Takes the current top trick's handlers off the top button and blanks its logo, so a
            // press no longer triggers that trick during the mission.
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick != null)
            {
                GlobalVariables.ControlScreenLayer.TopTrickButton.ChangeLogoSprite(
                    "images/MissionSystemImages/TrickLogos/empty.png");
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started
                    -= GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended
                    -= GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ClickEndedActionEvent;
            }

            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick != null)
            {
                GlobalVariables.ControlScreenLayer.BottomTrickButton.ChangeLogoSprite(
                    "images/MissionSystemImages/TrickLogos/empty.png");
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started
                    -= GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended
                    -= GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickEndedActionEvent;
            }

            // Needs at least one entry in TrickList. The first trick's logo and handlers are put
            // on the bottom button after the old bottom handlers were taken off above.
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick = GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList[0];
            GlobalVariables.ControlScreenLayer.BottomTrickButton.ChangeLogoSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ButtonLogo);
            GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started +=
                                    GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickStartedActionEvent;
            GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended +=
                                    GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickEndedActionEvent;
        }

    }
}
