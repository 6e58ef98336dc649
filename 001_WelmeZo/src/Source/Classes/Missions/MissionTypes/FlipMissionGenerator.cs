/*
 * Builds the five flip missions as static properties. Each getter constructs a new FlipsMission on
 * every access, so changing one returned mission does not affect later ones. Rewards rise from 300
 * to 500 in steps of 50. Levels 4 and 5 repeat the flip counts of levels 2 and 3 with 45 s instead
 * of 60 s, and they also set ManualRequirement.
 */
using System;
using WelmeZo.Localization.Resx;
namespace WelmeZo
{
	public static class FlipMissionGenerator
	{
		public static FlipsMission Level1
		{
			get
			{
				FlipsMission flipMission = new FlipsMission();

				flipMission.MissionName = "Flips 1";

				flipMission.FlipCount = 3;
				// Durations are in milliseconds; the text divides by 1000 to show seconds.
				flipMission.MissionDuration = 60000;

                flipMission.Reward = 300;

                // Fills the localized template with the flip count and the duration in seconds,
                // then turns each literal backslash-n in the resource text into a real line break.
                // For Level1 the arguments are 3 and 60.
                flipMission.Info = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                // Description is built from the same template and arguments as Info.
                flipMission.Description = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                // The requirement flags are the same for levels 1 to 3; levels 4 and 5 differ only
                // in ManualRequirement.
                flipMission.DroneRequirement = true;
				flipMission.BaseRequirement = false;
				flipMission.BatteryRequirement = true;
				flipMission.ManualRequirement = false;
				flipMission.SpaceRequirement = true;

				return flipMission;
			}
		}

		public static FlipsMission Level2
		{
			get
			{
				FlipsMission flipMission = new FlipsMission();

				flipMission.MissionName = "Flips 2";

				flipMission.FlipCount = 5;
				flipMission.MissionDuration = 60000;

				flipMission.Reward = 350;

                flipMission.Info = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.Description = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.DroneRequirement = true;
				flipMission.BaseRequirement = false;
				flipMission.BatteryRequirement = true;
				flipMission.ManualRequirement = false;
				flipMission.SpaceRequirement = true;

				return flipMission;
			}
		}

		public static FlipsMission Level3
		{
			get
			{
				FlipsMission flipMission = new FlipsMission();

				flipMission.MissionName = "Flips 3";

				flipMission.FlipCount = 8;
				flipMission.MissionDuration = 60000;

				flipMission.Reward = 400;

                flipMission.Info = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.Description = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.DroneRequirement = true;
				flipMission.BaseRequirement = false;
				flipMission.BatteryRequirement = true;
				flipMission.ManualRequirement = false;
				flipMission.SpaceRequirement = true;

				return flipMission;
			}
		}

		public static FlipsMission Level4
		{
			get
			{
				FlipsMission flipMission = new FlipsMission();

				flipMission.MissionName = "Flips 4";

				flipMission.FlipCount = 5;
				// Level 4 asks for 5 flips, like Level 2, but in 45 s rather than 60 s.
				flipMission.MissionDuration = 45000;

				flipMission.Reward = 450;

                // For Level4 the template arguments are 5 and 45.
                flipMission.Info = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.Description = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.DroneRequirement = true;
				flipMission.BaseRequirement = false;
				flipMission.BatteryRequirement = true;
				// ManualRequirement is true only in levels 4 and 5.
				flipMission.ManualRequirement = true;
				flipMission.SpaceRequirement = true;

				return flipMission;
			}
		}

		public static FlipsMission Level5
		{
			get
			{
				FlipsMission flipMission = new FlipsMission();

				flipMission.MissionName = "Flips 5";

				flipMission.FlipCount = 8;
				// The same 8 flips as Level 3, with the 45 s limit of Level 4.
				flipMission.MissionDuration = 45000;

				flipMission.Reward = 500;

                flipMission.Info = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.Description = String.Format(AppResources.FlipMissionDescription, flipMission.FlipCount, flipMission.MissionDuration / 1000).Replace("\\n", "\n");

                flipMission.DroneRequirement = true;
				flipMission.BaseRequirement = false;
				flipMission.BatteryRequirement = true;
				flipMission.ManualRequirement = true;
				flipMission.SpaceRequirement = true;

				return flipMission;
			}
		}
	}
}
