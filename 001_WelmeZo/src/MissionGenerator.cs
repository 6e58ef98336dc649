/*
 * Builds preset missions from a mission type and a difficulty level. GenerateMission picks a
 * per-type generator, and each generator maps the levels 1 to 5 to a level property. The distance
 * presets are plain property getters that build and configure a new DistanceMission on each read.
 * Callers therefore get their own mission object whose non-serialized progress state starts empty.
 */
using System;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public static class MissionGenerator
    {
        /// <summary>
        /// Dispatches on type. Any type not listed in the switch gets a height mission. For
        /// example, GenerateMission(MissionType.Flip, 2) returns FlipMissionGenerator.Level2.
        /// </summary>
        public static MissionBase GenerateMission(MissionType type, int level = 1)
        {
            switch (type)
            {
                case MissionType.Distance:
                    return GenerateDistanceMission(level);
                case MissionType.Flip:
                    return GenerateFlipMission(level);
                case MissionType.Height:
                    return GenerateHeightMission(level);
                case MissionType.Speed:
                    return GenerateSpeedMission(level);
                // Falls back to a height mission at the requested level.
                default:
                    return GenerateHeightMission(level);
            }
        }

        #region Specific Mission Generator
        /// <summary>
        /// Levels 1 to 5 map directly to a preset. Any other value, including 0 and negative
        /// numbers, gets Level5.
        /// </summary>
        static MissionBase GenerateDistanceMission(int level)
        {
            switch (level)
            {
                case 1:
                    return DistanceMissionGenerator.Level1;
                case 2:
                    return DistanceMissionGenerator.Level2;
                case 3:
                    return DistanceMissionGenerator.Level3;
                case 4:
                    return DistanceMissionGenerator.Level4;
                case 5:
                    return DistanceMissionGenerator.Level5;
                default: return DistanceMissionGenerator.Level5;
            }
        }

        static MissionBase GenerateFlipMission(int level)
        {
            switch (level)
            {
                case 1:
                    return FlipMissionGenerator.Level1;
                case 2:
                    return FlipMissionGenerator.Level2;
                case 3:
                    return FlipMissionGenerator.Level3;
                case 4:
                    return FlipMissionGenerator.Level4;
                case 5:
                    return FlipMissionGenerator.Level5;
                default: return FlipMissionGenerator.Level5;
            }
        }

        static MissionBase GenerateHeightMission(int level)
        {
            switch (level)
            {
                case 1:
                    return HeightMissionGenerator.Level1;
                case 2:
                    return HeightMissionGenerator.Level2;
                case 3:
                    return HeightMissionGenerator.Level3;
                case 4:
                    return HeightMissionGenerator.Level4;
                case 5:
                    return HeightMissionGenerator.Level5;
                default: return HeightMissionGenerator.Level5;
            }
        }

        static MissionBase GenerateSpeedMission(int level)
        {
            switch (level)
            {
                case 1:
                    return SpeedMissionGenerator.Level1;
                case 2:
                    return SpeedMissionGenerator.Level2;
                case 3:
                    return SpeedMissionGenerator.Level3;
                case 4:
                    return SpeedMissionGenerator.Level4;
                case 5:
                    return SpeedMissionGenerator.Level5;
                default: return SpeedMissionGenerator.Level5;
            }
        }
        #endregion
    }

    #region Specific Missions

    /// <summary>
    /// Each level raises the reward by 50 and either lengthens the distance or shortens the time
    /// allowed. Level 4 and Level 5 share 300 units, but Level 5 allows only 30 s instead of 45 s.
    /// </summary>
    public static class DistanceMissionGenerator
    {
        /// <summary>
        /// A getter, not a cached field: every read returns a new DistanceMission. Changing the
        /// returned object therefore does not change later reads.
        /// </summary>
        public static DistanceMission Level1 { 
            get {
                DistanceMission mission = new DistanceMission();
                mission.MissionName = "Distance 1";
                mission.DistanceToFly = 100;
                mission.Reward = 300;
                mission.MissionDuration = 60000;
                // Fills the localized text with the distance and the duration in seconds. Here
                // that is 100 and 60000/1000 = 60. The Replace turns a literal backslash-n in the
                // resource text into a real line break. Info and Description get the same text.
                mission.Info = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.Description = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.DroneRequirement = true;
                mission.BaseRequirement = false;
                mission.BatteryRequirement = true;
                // With ManualRequirement false, progress counts whether or not auto altitude is
                // on.
                mission.ManualRequirement = false;
                mission.SpaceRequirement = true;
                return mission;
            } 
        }

        public static DistanceMission Level2
        {
            get
            {
                DistanceMission mission = new DistanceMission();
                mission.MissionName = "Distance 2";
                mission.DistanceToFly = 150;
                mission.Reward = 350;
                mission.MissionDuration = 50000;
                mission.Info = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.Description = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration / 1000).Replace("\\n", "\n");
                mission.DroneRequirement = true;
                mission.BaseRequirement = false;
                mission.BatteryRequirement = true;
                mission.ManualRequirement = false;
                mission.SpaceRequirement = true;
                return mission;
            }
        }

        public static DistanceMission Level3
        {
            get
            {
                DistanceMission mission = new DistanceMission();
                mission.MissionName = "Distance 3";
                mission.DistanceToFly = 200;
                mission.Reward = 400;
                mission.MissionDuration = 50000;
                mission.Info = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.Description = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration / 1000).Replace("\\n", "\n");
                mission.DroneRequirement = true;
                mission.BaseRequirement = false;
                mission.BatteryRequirement = true;
                mission.ManualRequirement = false;
                mission.SpaceRequirement = true;
                return mission;
            }
        }

        public static DistanceMission Level4
        {
            get
            {
                DistanceMission mission = new DistanceMission();
                mission.MissionName = "Distance 4";
                mission.DistanceToFly = 300;
                mission.Reward = 450;
                mission.MissionDuration = 45000;
                mission.Info = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.Description = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration / 1000).Replace("\\n", "\n");
                mission.DroneRequirement = true;
                mission.BaseRequirement = false;
                mission.BatteryRequirement = true;
                mission.ManualRequirement = false;
                mission.SpaceRequirement = true;
                return mission;
            }
        }

        public static DistanceMission Level5
        {
            get
            {
                DistanceMission mission = new DistanceMission();
                mission.MissionName = "Distance 5";
                mission.DistanceToFly = 300;
                mission.Reward = 500;
                mission.MissionDuration = 30000;
                mission.Info = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration/1000).Replace("\\n", "\n");
                mission.Description = string.Format(AppResources.DistanceMissionDescription, mission.DistanceToFly, mission.MissionDuration / 1000).Replace("\\n", "\n");
                mission.DroneRequirement = true;
                mission.BaseRequirement = false;
                mission.BatteryRequirement = true;
                // The only distance preset that needs manual control. SetupMission switches auto
                // altitude off, and DistanceMission counts progress only while it stays off.
                mission.ManualRequirement = true;
                mission.SpaceRequirement = true;
                return mission;
            }
        }
    }
    #endregion
}
