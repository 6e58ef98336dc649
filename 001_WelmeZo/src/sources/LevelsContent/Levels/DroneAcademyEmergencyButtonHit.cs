using System;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// This class represents emergency button hit layer which can be gotten from phone and flick of drone propeller test screen 
    /// </summary>
    public class DroneAcademyEmergencyButtonHit : LevelLayer
    {

        CCLabel EmergencyAboutLabel;
        /// <summary>
        /// This field represents last emergency sensor percente value (3 emergency can be gotten/pushed)
        /// </summary>
        float LastPercentage;

        public DroneAcademyEmergencyButtonHit()
        {

        }

        //Slighty different AddedToScene from other levelLayers
        protected override void AddedToScene()
        {

            base.AddedToScene();
            // Clearing the flag on entry stops a value left from an earlier visit from ending the
            // level at once.
            GlobalVariables.droneDisarmed = false;
        }
        /// <summary>
        /// Adds assets for top part of screen, has text and progress bar for emergency of drone 
        /// </summary>
        protected override void AddAssets()
        {
            base.AddAssets();
            this.BackspaceButton.Enable();
            //add modifiable string from resource files
            EmergencyAboutLabel = LabelCreator.CreateLabel(AppResources.AcademyEmergencyDescription.Replace("\\n", "\n").ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20.0f, CCTextAlignment.Center);
            EmergencyAboutLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 150);
            AddChild(EmergencyAboutLabel, 0);

            LevelProgressBar.Visible = true;
        }
        /// <summary>
        /// Adds buttons of layer, this layer needs no ok button.
        /// </summary>
        protected override void AddButtons()
        {
            base.AddButtons();
        }

        /// <summary>

        /// This function is called when disarm event is triggered. OK confirm button is clicked and Disarm drone for userfriendly purpose whereas drone wont fly off and pilots can be aware of potential danger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HandleOkClick(object sender, EventArgs args)
        {
            // Clearing the counter makes the next visit start at 0%.
            GlobalVariables.droneDisarmed = false;
            GlobalVariables.EmergencyCounter = 0;
        }

        /// <summary>
        /// This function is called when endLevel is executed this function executes end level function , its needed here because we endlevel only on press of ok button and we need to wait for progress bar animation for emergency hit
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleLevelEnd(float delta)
        {
            EndLevel(1, false, false);
        }

        //Not needed, but has to bee overriden
        protected override int CalculateScore(int time)
        {
            // The score is always 3, whatever the time.
            return 3;
        }

        /// <summary>
        /// This function resets all stats on layer. Mostly analog pipeline function with some modifications for this specific layer

        /// </summary>
        public override void Reset()
        {
            GlobalVariables.droneDisarmed = false;
            // Polling every 0.1 s starts only after Reset, not when the layer is added.
            Schedule(ScheduleEmergencyCheck, 0.1f);
            LevelProgressBar.Percentage = 0;
        }
        /// <summary>
        /// This function is called when backspace button is pressed in remove/destroy layer. Because on ontrole of discard change drobe status enumerator is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void HandleBackspaceClick(object sender, EventArgs args)
        {
            // Because its requried specificlly for this layer
            // Call base first to execute RemoveLayer from GameLayer
            base.HandleBackspaceClick(sender, args);
            // Set drone status to disarmed which is rightfull status for drone when its decommissioned
            GlobalVariables.drone_status = GlobalVariables.droneStatus.Disarmed;
        }
        /// <summary>
        /// This function called when layer is popouted of main pipeline (GameLayer)
        /// </summary>
        public override void PopOut()
        {
            // The layer is detached before it is disposed.
            base.RemoveFromParent(true);
            base.Dispose();

        }
        /// <summary>
        /// This function schedules emergency sensor check in phone if there were any pushes ( if emergency button have been pushed)
        /// </summary>
        /// <param name="delta"></param>
        public void ScheduleEmergencyCheck(float delta)
        {
            // The counter is divided by 4f, so there is no integer truncation: 1 gives 25%, 2
            // gives 50%, 3 gives 75% and 4 gives 100%.
            CCFiniteTimeAction progressTo = new CCProgressFromTo(0.05f, LastPercentage, GlobalVariables.EmergencyCounter / 4f * 100f);
            LevelProgressBar.ProgressBar.AddAction(progressTo);
            //Refresh last percentage so it can be used in ScheduleLevelEnd (emergency animation end)
            LastPercentage = (float)GlobalVariables.EmergencyCounter / 4f * 100f;
            LevelProgressBar.Percentage = GlobalVariables.EmergencyCounter / 4f * 100f;
            //level fail
            if (GlobalVariables.droneDisarmed)
            {
                // The bar animates from its last value to 150 to show disarming.
                CCFiniteTimeAction progressTo2 = new CCProgressFromTo(0.05f, LastPercentage, 150f);
                LevelProgressBar.ProgressBar.AddAction(progressTo2);
                // The 0.3 s delay lets the 0.05 s animation finish before EndLevel runs.
                ScheduleOnce(ScheduleLevelEnd, 0.3f);
                // Unscheduling here makes sure the level end is queued only once.
                Unschedule(ScheduleEmergencyCheck);
            }
        }

    }
}
