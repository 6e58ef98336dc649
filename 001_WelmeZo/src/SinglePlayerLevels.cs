using System;
using System.Collections.Generic;
namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class SinglePlayerLevels
	{
		
		int UnlockedLevel;

		public List<Level> Levels { get; private set; }

		public int LevelCount
		{
			get { return Levels.Count; }
		}

		public SinglePlayerLevels(LevelType type)
		{
			Levels = new List<Level>();
			UnlockedLevel = 0;
			switch (type)
			{
				case LevelType.Academy:
					AddDroneAcademyLevels();
					break;
				case LevelType.AR:
					AddARLevels();
					break;
				case LevelType.FightBase:
					AddFightBaseLevels();
					break;
				default:
					break;
			}

		}

		private void AddLevel(Level newLevel)
		{
			newLevel.SetID(LevelCount);
			Levels.Add(newLevel);
		}

		public bool IsUnlocked(string name)
		{
			foreach (var level in Levels)
			{
				if (level.LevelName == name)
					return level.Unlocked;
			}
			return false;
		}

		public Level GetLevelByName(string name)
		{
			return Levels.Find(x => x.LevelName == name);
		}

		public Level GetLevelByID(int id)
		{
			return Levels.Find(x => x.ID == id);
		}

		private void AddDroneAcademyLevels()
		{
			string[] levelNames = {
							 "AcademyEmergency","AcademySimulateHold",
							 "AcademyRealHold","AcademyAutoAltitudeSimulator",
							 "AcademyAutoAltitudeReal","AcademySimulatorYaw",
							 "AcademyRealYaw","AcademySimulatorAltitude"};

			foreach (string name in levelNames)
			{
				var newLevel = new Level(name);
				this.AddLevel(newLevel);
			}
			UnlockNextLevel();
			return;
		}

		private void AddARLevels()
		{
			string[] levelNames = {
							 "ARLevel1","ARLevel2",
							 "ARLevel3","ARLevel4",
							 "ARLevel5", "ARLevel6",
							 "ARLevel7","ARLevel8",
							 "ARLevel9","ARLevel10"};

			foreach (string name in levelNames)
			{
				var newLevel = new Level(name);
				this.AddLevel(newLevel);
			}
			UnlockNextLevel();
			return;
		}
		private void AddFightBaseLevels()
		{
			string[] levelNames = {
							 "BaseConquer1","BaseConquer2",
							 "BaseConquer3","BaseConquer4",
							 "BaseConquer5","BaseConquer6",
							 "BaseConquer7","BaseConquer8",
							 "BaseConquer9","BaseConquer10"};

			foreach (string name in levelNames)
			{
				var newLevel = new Level(name);
				this.AddLevel(newLevel);
			}
			UnlockNextLevel();
			return;
		}

		public void UnlockNextLevel()
		{
			if (UnlockedLevel < LevelCount && Levels[UnlockedLevel].Unlocked == false)
			{
				Levels[UnlockedLevel].Unlock();
				UnlockedLevel++;
			}
		}

		public int CountScore()
		{
			int score = 0;
			foreach (var level in Levels)
				score += level.LevelScore;
			return score;
		}

		public int GetLastID()
		{
			for (int i = 0; i < LevelCount; i++)
			{
				if (Levels[i].Unlocked == false)
					return i - 1;
			}
			return LevelCount - 1;
		}
	}
}
