/*
 * Provides the shared life cycle for all missions. SetupMission runs first and, for missions that
 * need manual control, switches auto altitude off. ActivateMission then starts a 100 ms progress
 * timer, a stopwatch and the on-screen countdown, and lowers the player's maximum tilt. Each timer
 * tick calls CheckProgress, which subclasses extend. It fails the mission when the duration runs
 * out, and it calls DeactivateMission and shows the result layer once the mission has ended and
 * the drone has landed. Success and failure both start auto landing.
 */
using System;
using System.Diagnostics;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    [Serializable]
    public abstract class MissionBase
    {
        /// <summary>
        /// Timer whose Elapsed event drives CheckProgress every 100 ms. System.Timers.Timer raises
        /// Elapsed on a thread-pool thread when no synchronizing object is set.
        /// </summary>
        [NonSerialized]
        protected System.Timers.Timer ProgressTimer;
        [NonSerialized]
        protected Stopwatch ProgressStopWatch;

        // .NET's BinaryFormatter does not save delegates: the handlers are joined again when a mission is read back.
        [NonSerialized]
        public EventHandler MissionCompleted;
        [NonSerialized]
        public EventHandler MissionFailed;
        [NonSerialized]
        const int MaximalTilt = 40;
        [NonSerialized]
        int OriginalTilt;

        /// <summary>
        /// Set by either end handler. Subclasses check it so that they stop counting progress and
        /// do not raise MissionCompleted twice.
        /// </summary>
        [NonSerialized]
        protected bool MissionEnded;
        [NonSerialized]
        bool MissionSuccessfull;

        /// <summary>
        /// Holds the player's Autoaltitude setting as SetupMission found it, so DeactivateMission
        /// can restore it.
        /// </summary>
        [NonSerialized]
        bool JoystickType;

        public int Experience { get; set; }
        public int Reward { get; set; }
        public long MissionDuration { get; set; }
        public string Info { get; set; }
        public string Description { get; set; }
        public string MissionName { get; set; }

        /// <summary>
        /// Elapsed mission time in milliseconds, or 0 before the first activation.
        /// </summary>
        public long TimeTaken { get { return (ProgressStopWatch != null) ? ProgressStopWatch.ElapsedMilliseconds : 0; } }

        public bool DroneRequirement { get; set; }
        public bool BaseRequirement { get; set; }
        public bool BatteryRequirement { get; set; }
        public bool ManualRequirement { get; set; }
        public bool SpaceRequirement { get; set; }

        public MissionType MissionType { get; protected set; }
        public abstract float ProgressPercentage { get; }

        /// <summary>
        /// BinaryFormatter does not call this constructor when it reads a mission back, which is
        /// why JoinHandlers repeats these subscriptions.
        /// </summary>
        public MissionBase()
        {
            MissionCompleted += HandleMissionSucces;
            MissionFailed += HandleMissionFailure;
        }

        [System.Runtime.Serialization.OnDeserialized]
        void JoinHandlers(System.Runtime.Serialization.StreamingContext context)
        {
            MissionCompleted += HandleMissionSucces;
            MissionFailed += HandleMissionFailure;
        }

        public virtual void ActivateMission()
        {
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission = this;
            if (ProgressTimer == null)
            {
                ProgressTimer = new System.Timers.Timer(100);
            }
            // Removing the handler before adding it keeps a single subscription when the same
            // mission is activated again.
            ProgressTimer.Elapsed -= CheckProgress;
            ProgressTimer.Elapsed += CheckProgress;
            ProgressTimer.Start();

            if (ProgressStopWatch == null) { ProgressStopWatch = new Stopwatch(); }
            // Restart sets the stopwatch back to zero, so a reactivated mission gets its full
            // MissionDuration again.
            ProgressStopWatch.Restart();

            GlobalVariables.ControlScreenLayer.MissionTimerLabel.StartingValue = (int)MissionDuration;
            GlobalVariables.ControlScreenLayer.MissionTimerLabel.resetTimer();
            GlobalVariables.ControlScreenLayer.MissionTimerLabel.startTimer();

            // Saves the player's tilt limit so DeactivateMission can put it back after MaximalTilt
            // of 40 has been in force.
            OriginalTilt = GlobalVariables.CurrentPlayer.MaximalTilt;
            GlobalVariables.CurrentPlayer.MaximalTilt = MaximalTilt;

            MissionEnded = false;
            MissionSuccessfull = false;
        }

        public virtual void DeactivateMission()
        {
            GlobalVariables.ControlScreenLayer.MissionProgressBar.Percentage = 0;
            GlobalVariables.CurrentPlayer.MaximalTilt = OriginalTilt;
            if (ProgressTimer != null)
            {
                ProgressTimer.Stop();
            }

            if (ProgressStopWatch != null)
            {
                ProgressStopWatch.Stop();
            }

            // Restores the auto altitude setting saved by SetupMission. Without SetupMission
            // having run, JoystickType is still false.
            if (ManualRequirement)
            {
                GlobalVariables.CurrentPlayer.Autoaltitude = JoystickType;
                GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();
            }
        }

        public void CancelMission()
        {
            DeactivateMission();
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission = null;

            Speaker.speak(AppResources.MissionCanceled);
            MessageIndicator.GenerateMessageIndicator(AppResources.MissionCanceled.ToUpper(), 1);
        }

        /// <summary>
        /// The stopwatch is stopped here so TimeTaken keeps the completion time. The failure
        /// handler leaves the stopwatch running until DeactivateMission stops it.
        /// </summary>
        protected void HandleMissionSucces(Object sender, EventArgs args)
        {
            MissionEnded = true;
            MissionSuccessfull = true;

            Speaker.speak(AppResources.MissionCompleted);
            MessageIndicator.GenerateMessageIndicator(AppResources.MissionCompleted.ToUpper(), 1);

            GlobalVariables.ControlScreenLayer.MissionTimerLabel.stopTimer();
            if (ProgressStopWatch != null) { ProgressStopWatch.Stop(); }

            GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
        }

        protected void HandleMissionFailure(Object sender, EventArgs args)
        {
            MissionEnded = true;

            Speaker.speak(AppResources.MissionFailed);
            MessageIndicator.GenerateMessageIndicator(AppResources.MissionFailed.ToUpper(), 1);

            GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
        }

        protected virtual void CheckProgress(Object sender, System.Timers.ElapsedEventArgs args)
        {
            // Fails the mission once the stopwatch passes MissionDuration. For example, a 60000 ms
            // mission fails on the first tick after 60 s.
            if (ProgressStopWatch.ElapsedMilliseconds > MissionDuration && MissionFailed != null && !MissionEnded)
            {
                MissionFailed(this, new EventArgs());
            }

            GlobalVariables.ControlScreenLayer.MissionProgressBar.Percentage = ProgressPercentage;
            // After the mission ends, ticks go on until the drone reports it is not flying. Only
            // then is the mission deactivated and the result layer added.
            if (MissionEnded && App.BLEMessage.MwGui.isFlying == 0)
            {   
                DeactivateMission();
                GlobalVariables.ControlScreenLayer.AddMissionFinishedLayer(this, MissionSuccessfull);
            }
        }

        /// <summary>
        /// Must run before ActivateMission so that the mission starts with auto altitude already
        /// switched off.
        /// </summary>
        public virtual void SetupMission()
        {
            if (ManualRequirement)
            {
                JoystickType = GlobalVariables.CurrentPlayer.Autoaltitude;
                GlobalVariables.CurrentPlayer.Autoaltitude = false;
                GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();
            }
        }
    }
}
