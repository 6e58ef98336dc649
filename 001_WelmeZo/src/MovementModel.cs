using System;
using CocosSharp;
using System.Collections.Generic;
using System.Linq;

namespace WelmeZo
{
    /// <summary>
    /// MovementModels control the drone-tracking components of the drone. 
    /// The way a MovementModel works is that it takes as input whatever the camera sees and whatever the drone sensors read 
    /// (which is condensed in CVOut data type), filters the inputs, and converts the filtered input into 
    /// setpoints to which the movement controls should be brought. 
    /// </summary>
    public abstract class MovementModel
    {
        public enum BumperPositionMode { front, back, }
        public BumperPositionMode BumperPosition;

        /*** InputData */

        protected FlexibleRunningAverage RunningAverageRoll; // length of moving average to each direction.
        protected FlexibleRunningAverage RunningAveragePitch;
        protected float LowPassRoll;
        protected float LowPassPitch;
        /// <summary>
        /// Read once when the model is constructed, so later changes to the player's Alfa are not
        /// picked up.
        /// </summary>
        protected float LowPassAlpha = GlobalVariables.CurrentPlayer.Alfa;

        protected int OutRoll;
        protected int OutPitch;

        protected float FilteredX; // "filtered" coords on the image plain 
        protected float FilteredZ;

        protected float SetPointX; // where we want to be
        protected float SetPointZ;

        protected CVOut LastDronePosition;

        private const int FrameMemory = 25;
        private const float TrackedRatio = 0.7f; // TrackedRatio represents how much the drone must be tracked during the FrameMemory frame. 

        private List<bool> TrackingList = new List<bool>();
        /// <summary>
        /// Filters the input.
        /// </summary>
        /// <param name="dronePosition">Drone position.</param>
        protected abstract void FilterInputs(CVOut dronePosition, Int16 normalizedYawDegrees = 0);
        /// <summary>
        /// Updates the setpoints.
        /// </summary>
         protected abstract void UpdateSetpoints();
        /// <summary>
        /// Gets the movement output.
        /// </summary>
        protected abstract void GetMovementOutput();
        /// <summary>
        /// Resets the movement model to its neutral state.
        /// </summary>
        public abstract void Reset();
        /// <summary>
        /// Performs the movement by calling FilterInputs, UpdateSetpoints and GetMovementOutput.
        /// </summary>
        /// <param name="dronePosition">Drone position.</param>
        public virtual void PerformMovement(CVOut dronePosition, Int16 normalizedYawDegrees)
        {
            LastDronePosition = dronePosition;

            FilterInputs(dronePosition, normalizedYawDegrees);
            UpdateSetpoints();
            GetMovementOutput();

            SendOutputToDrone(normalizedYawDegrees);
        }

        /// <summary>
        /// Sends the output to the drone.
        /// </summary>
        protected virtual void SendOutputToDrone(Int16 normalizedYawDegrees)
        {
            App.BLEMessage.MwGui.dnb_YawDegrees = 1;

            // 127 is the neutral stick value. The output is offset and clamped into 0..254, so
            // OutRoll 200 gives 327 and is sent as 254.
            App.BLEMessage.MwGui.dnb_roll = (byte)Helpers.Clamp(OutRoll + 127, 0, 254);
            App.BLEMessage.MwGui.dnb_yaw_angle = normalizedYawDegrees;
            App.BLEMessage.MwGui.dnb_pitch = (byte)Helpers.Clamp(OutPitch + 127, 0, 254);
            App.BLEMessage.send_raw_rc();
        }

        public void MoveDrone(CVOut LastDronePosition)
        {
            // The lock keeps concurrent MoveDrone calls from interleaving their yaw, tracking-list
            // and drone-output updates.
            lock (TrackingList)
            {
                // Radians are converted to degrees and truncated by the Int16 cast. A sum of 3.3
                // rad gives 189, which is folded to -171.
                Int16 normalizedYawDegrees = (Int16)((-GlobalVariables.yaw + GlobalVariables.yawAdjustment - GlobalVariables.AugmentTakeoffDeviceYaw) * 180 / Math.PI);

                if (normalizedYawDegrees >= 180)
                {
                    normalizedYawDegrees -= 360;
                    if (normalizedYawDegrees > 180)
                        normalizedYawDegrees -= 180;
                }
                else if (normalizedYawDegrees <= -180)
                {
                    normalizedYawDegrees += 360;
                    if (normalizedYawDegrees <= -180)
                        normalizedYawDegrees += 360;
                }

                if (LastDronePosition.Error < 1f)
                {
                    TrackingList.Add(true);
                    if (TrackingList.Count > FrameMemory) TrackingList.RemoveAt(0);
                    // Movement runs only while flying and with vertical speed at the 127 centre.
                    // Otherwise the model is reset.
                    if (App.BLEMessage.MwGui.isFlying > 0 && App.BLEMessage.MwGui.dnb_vert_spd == 127)
                    {

                        if (GlobalVariables.EnableDroneControl)
                        {
                            GlobalVariables.yawAdjustment += GlobalVariables.yawAdjustmentStep;
                            // Keeps the accumulated yaw adjustment within -π..π.
                            if (GlobalVariables.yawAdjustment > Math.PI) GlobalVariables.yawAdjustment -= 2 * Math.PI;
                            else if (GlobalVariables.yawAdjustment < -Math.PI) GlobalVariables.yawAdjustment += 2 * Math.PI;

                            PerformMovement(LastDronePosition, normalizedYawDegrees);
                        }
                    }
                    else
                    {
                        Reset();
                    }
                }
                else
                {
                    App.BLEMessage.MwGui.dnb_yaw_angle = normalizedYawDegrees;
                    // An untracked frame still sends yaw. Roll and pitch are centred only while
                    // the drone still counts as tracked.
                    if (GlobalVariables.DroneIsTracked)
                    {
                        App.BLEMessage.MwGui.dnb_roll = 127;
                        App.BLEMessage.MwGui.dnb_pitch = 127;
                    }
                    App.BLEMessage.send_raw_rc();
                    TrackingList.Add(false);
                    if (TrackingList.Count > FrameMemory) TrackingList.RemoveAt(0);

                }
                float a = (float)TrackingList.Count(x => x);
                float b = (float)TrackingList.Count();

                // The list never has fewer than one entry here, so b is never zero. With a full
                // window of 25, at least 18 tracked frames are needed, since 18/25 = 0.72 > 0.7
                // and 17/25 = 0.68.
                float result = a / b;
                GlobalVariables.DroneIsTracked = (result > TrackedRatio);
            }
        }
    }

    public class FlexibleRunningAverage
    {
        private readonly System.Collections.Queue valueWindow;
        private float sum;

        public int Capacity { get; set; }

        public FlexibleRunningAverage(int cap)
        {
            Capacity = cap;
            valueWindow = new System.Collections.Queue(cap);
            sum = 0f;
        }

        public float getAverage(float newValue)
        {
            sum += newValue;
            valueWindow.Enqueue(newValue);

            // The loop rather than a single dequeue trims the window when Capacity has been
            // lowered. With cap 3 and inputs 3, 6, 9, 12, the last call averages 6, 9 and 12,
            // giving 9.
            while (valueWindow.Count > Capacity)
            {
                var out_value = (float)valueWindow.Dequeue();
                sum -= out_value;
            }
            return sum / (valueWindow.Count);
        }
    }
}
