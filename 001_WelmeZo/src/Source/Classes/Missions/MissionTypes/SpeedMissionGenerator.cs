/*
 * Builds the five speed missions as static properties, and each getter returns a newly constructed
 * SpeedMission, so callers never share one instance. A level is defined by the speed to reach, how
 * long that speed must be held and the overall mission time, with all times in milliseconds.
 * Rewards rise from 300 to 500 in steps of 50, and all five levels set the same requirement flags.
 */
using System;
using WelmeZo.Localization.Resx;
namespace WelmeZo
{
	public static class SpeedMissionGenerator
	{
		public static SpeedMission Level1
		{
			get
			{
				SpeedMission speedMission = new SpeedMission();

				speedMission.MissionName = "Speed 1";

                speedMission.Reward = 300;

                // This is the overall mission time; the text below does not include it, only the
                // speed and how long it must be held.
                speedMission.MissionDuration = 60000;

                speedMission.RequiredSpeed = 5;
				// How long the speed must be held, in milliseconds; the text shows it divided by
				// 1000.
				speedMission.RequiredSpeedTime = 15000;
                // Fills the localized template with the required speed and the hold time in
                // seconds, then turns literal backslash-n sequences in the resource into line
                // breaks. For Level1 the arguments are 5 and 15.
                speedMission.Info = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");
                speedMission.Description = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");

                // Drone, battery and space are required and base and manual are not, in every
                // speed level.
                speedMission.DroneRequirement = true;
				speedMission.BaseRequirement = false;
				speedMission.BatteryRequirement = true;
				speedMission.ManualRequirement = false;
				speedMission.SpaceRequirement = true;

				return speedMission;
			}
		}

		public static SpeedMission Level2
		{
			get
			{
				SpeedMission speedMission = new SpeedMission();

				speedMission.MissionName = "Speed 2";

				speedMission.Reward = 350;

				speedMission.MissionDuration = 60000;

				// Level 2 raises only the speed, from 5 to 7.
				speedMission.RequiredSpeed = 7;
				speedMission.RequiredSpeedTime = 15000;
                speedMission.Info = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");
                speedMission.Description = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");

                speedMission.DroneRequirement = true;
				speedMission.BaseRequirement = false;
				speedMission.BatteryRequirement = true;
				speedMission.ManualRequirement = false;
				speedMission.SpaceRequirement = true;

				return speedMission;
			}
		}

		public static SpeedMission Level3
		{
			get
			{
				SpeedMission speedMission = new SpeedMission();

				speedMission.MissionName = "Speed 3";

				speedMission.Reward = 400;

				speedMission.MissionDuration = 45000;

				// Level 3 is the only level where the speed must be held for 20 s, inside a 45 s
				// window.
				speedMission.RequiredSpeed = 10;
				speedMission.RequiredSpeedTime = 20000;
                speedMission.Info = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");
                speedMission.Description = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");

                speedMission.DroneRequirement = true;
				speedMission.BaseRequirement = false;
				speedMission.BatteryRequirement = true;
				speedMission.ManualRequirement = false;
				speedMission.SpaceRequirement = true;

				return speedMission;
			}
		}

		public static SpeedMission Level4
		{
			get
			{
				SpeedMission speedMission = new SpeedMission();

				speedMission.MissionName = "Speed 4";

				speedMission.Reward = 450;

				// Level 4 keeps the speed of Level 3 with a 15 s hold but has the shortest overall
				// time, 30 s.
				speedMission.MissionDuration = 30000;

				speedMission.RequiredSpeed = 10;
				speedMission.RequiredSpeedTime = 15000;
                speedMission.Info = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");
                speedMission.Description = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");

                speedMission.DroneRequirement = true;
				speedMission.BaseRequirement = false;
				speedMission.BatteryRequirement = true;
				speedMission.ManualRequirement = false;
				speedMission.SpaceRequirement = true;

				return speedMission;
			}
		}

		public static SpeedMission Level5
		{
			get
			{
				SpeedMission speedMission = new SpeedMission();

				speedMission.MissionName = "Speed 5";

				speedMission.Reward = 500;

				speedMission.MissionDuration = 45000;

				// The highest required speed, 15, with a 15 s hold inside 45 s.
				speedMission.RequiredSpeed = 15;
				speedMission.RequiredSpeedTime = 15000;
                speedMission.Info = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");
                speedMission.Description = String.Format(AppResources.SpeedMissionDescription, speedMission.RequiredSpeed, speedMission.RequiredSpeedTime / 1000).Replace("\\n", "\n");

                speedMission.DroneRequirement = true;
				speedMission.BaseRequirement = false;
				speedMission.BatteryRequirement = true;
				speedMission.ManualRequirement = false;
				speedMission.SpaceRequirement = true;

				return speedMission;
			}
		}
	}
}
