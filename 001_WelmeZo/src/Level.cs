using System;
namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class Level
	{
		public string LevelName { get; private set; }
		public int LevelScore { get; private set; }
		public int ID { get; private set; }
		public bool Unlocked { get; private set; }
		int maxScore;

		public Level(string levelName)
		{
			LevelName = levelName;
			LevelScore = 0;
			Unlocked = false;
			maxScore = 3;
		}

		public void Unlock()
		{
			Unlocked = true;
		}

		public void SetScore(int newScore)
		{
			if (newScore > LevelScore && newScore <= maxScore)
				LevelScore = newScore;
		}

		public void SetID(int newID)
		{
			ID = newID;
		}

		public override string ToString()
		{
			return string.Format("[Level: LevelName={0}, LevelScore={1}, ID={2}, Unlocked={3}]", LevelName, LevelScore, ID, Unlocked);
		}
	}
}
