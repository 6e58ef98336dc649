using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    // The game's shared state: the players, the one scene and its layers, the device's tilt and the drone's status.
    public static class GlobalVariables
    {
        public enum droneStatus { Disarmed, Starting, Flying }

        /// <summary>
        /// This starts as Disarmed, the enum's first value.
        /// </summary>
        public static droneStatus drone_status;

        // Players
        public static Player CurrentPlayer;
        /// <summary>
        /// GameController.Initialize replaces this list with the saved players, or with a new empty
        /// list.
        /// </summary>
        public static List<Player> AppUsers = new List<Player>();

        // Engine, screens and device services
        public static CCScene ControlCocosSharpScene;
        public static GameLayer ControlScreenLayer;
        public static TopIndicatorLayer IndicatorLayer;
        public static Resolution ScreenResolution;
        public static AudioPlayer AudioEngine;
        public static IMUControl imu;
        public static object Activity;
        /// <summary>
        /// These must be set before GameController.Initialize, which derives the screen resolution
        /// from them.
        /// </summary>
        public static int CurrentWidth, CurrentHeight;
        public static string MontserratSemibold = "fonts/Montserrat-SemiBold.ttf";

        // Device attitude (radians) and the normalised tilt of the phone
        public static double pitch, roll, yaw;
        public static float RawPitch, RawRoll;
        public static int EmergencyCounter;

        // Drone
        public static bool IsSearchingForDrone, TurnOffCalib, droneDisarmed, EndlessDroneControl;
        public static int MaximalAltitude = 1600;
        public static byte AutoLandSpeed = 112;
        /// <summary>
        /// IntroLayer offers a firmware upgrade when the drone's reported checksum differs from
        /// this. A reported -1 is ignored.
        /// </summary>
        public static int DroneFirmwareCheckSum = 0xDF10; // 16-bit sum of Firmware/DNB_112.bin

        // Camera tracking and AR
        public static ARGameStatus ARCurrentGameStatus;
        public static DeviceOrientation Orientation;
        public static System.Drawing.Size CameraResolution, CroppedCameraResolution;
        /// <summary>
        /// HorizontalMovementModel scales its horizontal set points by the horizontal field of
        /// view.
        /// </summary>
        public static float CameraHorizontalFieldOfView = 60, CameraVerticalFieldOfView = 45, LastFPSPrint;
        public static double AugmentTakeoffDeviceYaw, yawAdjustment, yawAdjustmentStep;
        public static DateTime lastTimeDroneDetected;
        public static int OpenCVShotHitCounter;
        public static float OpenCVShieldOnTimer;
        public static bool ARRotation, DrawDetectionSqaure, DroneAutopilot, DroneIsTracked, EnableDroneControl, EnableSetPoint,
            HSVNoiseDetected, HSVOn, PerfectDetection, OpenCVShotFired, OpenCVHeavyShotFired;
    }
}
