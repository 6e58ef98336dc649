/*
 * Builds the five height missions as fresh HeightMission objects each time a LevelN property is
 * read, so callers can change a result without touching the others. Every level keeps a 15000
 * required time and a 1300 upper height. From level to level the lower height rises by 100, the
 * duration drops by 5000 and the reward grows by 50, so the allowed band and the spare time both
 * shrink. Each level fills Info and Description with the same localized text, built from the
 * bounds divided by 10 and the required time divided by 1000.
 */
using System;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public static class HeightMissionGenerator
	{
		/// <summary>
		/// Easiest level: band 800–1300, duration 45000 and required time 15000, which leaves 30000
		/// of slack.
		/// </summary>
		public static HeightMission Level1 {
			get {
				var mission = new HeightMission ();
				mission.MissionName = "Height 1";
				mission.Reward = 300;
				mission.MissionDuration = 45000;

				// RequiredHeightTime has to fit inside MissionDuration for the mission to be
				// completable; in this level 15000 of 45000 is needed.
				mission.RequiredHeightTime =15000;
				mission.MinimalHeight = 800;
				mission.MaximalHeight = 1300;


				// For level 1 the format arguments are 80, 130 and 15. Replace turns literal
				// backslash-n pairs in the resource text into real line breaks.
				mission.Info = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				// Description gets the exact same string as Info, so a change to one line has to
				// be made on the other as well.
				mission.Description = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				// This requirement set is the same in all five levels: everything is required
				// except the base.
				mission.DroneRequirement = true;
				mission.BaseRequirement = false;
				mission.BatteryRequirement = true;			
				mission.ManualRequirement = true;
				mission.SpaceRequirement = true;

				return mission;
			}
		}


		/// <summary>
		/// Level 2 narrows the band to 900–1300 and cuts the duration to 40000, so the slack drops
		/// to 25000.
		/// </summary>
		public static HeightMission Level2 {
			get {
				var mission = new HeightMission ();
				mission.MissionName = "Height 2";
				mission.Reward = 350;
				mission.MissionDuration = 40000;

				mission.RequiredHeightTime =15000;
				mission.MinimalHeight = 900;
				mission.MaximalHeight = 1300;


				mission.Info = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.Description = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.DroneRequirement = true;
				mission.BaseRequirement = false;
				mission.BatteryRequirement = true;			
				mission.ManualRequirement = true;
				mission.SpaceRequirement = true;

				return mission;
			}
		}


		/// <summary>
		/// Level 3: band 1000–1300, duration 35000, slack 20000.
		/// </summary>
		public static HeightMission Level3 {
			get {
				var mission = new HeightMission ();
				mission.MissionName = "Height 3";
				mission.Reward = 400;
				mission.MissionDuration = 35000;

				mission.RequiredHeightTime =15000;
				mission.MinimalHeight = 1000;
				mission.MaximalHeight = 1300;


				mission.Info = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.Description = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.DroneRequirement = true;
				mission.BaseRequirement = false;
				mission.BatteryRequirement = true;			
				mission.ManualRequirement = true;
				mission.SpaceRequirement = true;

				return mission;
			}
		}


		/// <summary>
		/// Level 4: band 1100–1300, duration 30000, slack 15000.
		/// </summary>
		public static HeightMission Level4 {
			get {
				var mission = new HeightMission ();
				mission.MissionName = "Height 4";
				mission.Reward = 450;
				mission.MissionDuration = 30000;

				mission.RequiredHeightTime =15000;
				mission.MinimalHeight = 1100;
				mission.MaximalHeight = 1300;


				mission.Info = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.Description = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.DroneRequirement = true;
				mission.BaseRequirement = false;
				mission.BatteryRequirement = true;			
				mission.ManualRequirement = true;
				mission.SpaceRequirement = true;

				return mission;
			}
		}


		/// <summary>
		/// Hardest level: a 100-wide band of 1200–1300 and 25000 duration, which leaves only 10000
		/// beyond the required 15000.
		/// </summary>
		public static HeightMission Level5 {
			get {
				var mission = new HeightMission ();
				mission.MissionName = "Height 5";
				mission.Reward = 500;
				mission.MissionDuration = 25000;

				mission.RequiredHeightTime =15000;
				mission.MinimalHeight = 1200;
				mission.MaximalHeight = 1300;


				mission.Info = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.Description = String.Format (AppResources.HeightMissionDescription, mission.MinimalHeight / 10, mission.MaximalHeight / 10, mission.RequiredHeightTime / 1000).Replace ("\\n", "\n");
				mission.DroneRequirement = true;
				mission.BaseRequirement = false;
				mission.BatteryRequirement = true;			
				mission.ManualRequirement = true;
				mission.SpaceRequirement = true;

				return mission;
			}
		}


	}
}
