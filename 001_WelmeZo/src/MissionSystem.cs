using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class MissionSystem
	{
		[NonSerialized]
		MissionBase _activeMission;
		Dictionary<MissionType, int> MissionsCurrentLevels;
		public int Experience { get; private set; }
		public int Level { get; }
		public int Currency { get; private set; } = 1000;

		public MissionBase ActiveMission
		{
			get { return _activeMission; }
			set { _activeMission = value; }
		}

		public List<MissionBase> MissionList { get; private set; } = new List<MissionBase>();
		public List<TrickBase> TrickList { get; private set; }
        public TrickBase BottomTrick { get; set; }
        public TrickBase TopTrick { get; set; }



        Queue<MissionType> MissionTypeQueue = new Queue<MissionType>(Enum.GetValues(typeof(MissionType)).Cast<MissionType>());

		[NonSerialized]
        List<MissionType> AllMissionTypesList = new List<MissionType>(Enum.GetValues(typeof(MissionType)).Cast<MissionType>());


		public MissionSystem()
		{
			TrickList = TricksGenerator.GenerateTricks();
			TrickList.Sort((x, y) => x.Cost.CompareTo(y.Cost));

			AddNewRandomMission();
			AddNewRandomMission();
			AddNewRandomMission();
			BottomTrick = TrickList[0].Unlocked ? TrickList[0] : null;
		}

		public void AwardCurrency(int amount, bool showAwarding = true)
		{
			if (amount > 0)
			{
				Currency += amount;
				if (showAwarding)
					CurrencyEarnedMessageIndicator.GenerateCurrencyIndicator(amount);
				GlobalVariables.AudioEngine.PlaySound("moneyIn.mp3");
			}

		}

		public bool BuyTrick(string name)
		{
			TrickBase trick = TrickList.Find(x => x.TrickName.Equals(name));
			if (trick != null && trick.Cost <= Currency && trick.Unlocked == false)
			{
				Currency -= trick.Cost;
				trick.Unlock();
				return true;
			}
			return false;
		}

		public void AwardExperience(int amount)
		{
			if (amount > 0)
				Experience += amount;
		}

		public TrickBase GetTrickByName(string name)
		{
			return TrickList.Find(x => x.TrickName.Equals(name));
		}

		public void DisableAllTricks()
		{
			foreach (TrickBase trick in TrickList)
			{
				trick.DisableTrick();
			}
		}

		public void CompleteActiveMission()
		{
			SetupLists();
			if (ActiveMission != null)
			{
				AwardCurrency(ActiveMission.Reward);
				MissionsCurrentLevels[ActiveMission.MissionType] += 1;
				MissionList.Remove(ActiveMission);
				ActiveMission = null;
			}
			AddNewRandomMission();
			Data.Write();
		}

		private void AddNewRandomMission()
		{
			SetupLists();
			MissionType type = MissionTypeQueue.Dequeue();

			MissionList.Add(MissionGenerator.GenerateMission(type, MissionsCurrentLevels[type]));

			List<MissionType> MissionTypes = MissionList.Select(o => o.MissionType).ToList();

			foreach (MissionType missionType in AllMissionTypesList)
			{
				if (!MissionTypeQueue.Contains(missionType) && !MissionTypes.Contains(missionType))
					MissionTypeQueue.Enqueue(missionType);
			}
		}

		private void SetupLists()
		{
			if (AllMissionTypesList == null)
				AllMissionTypesList = new List<MissionType>(Enum.GetValues(typeof(MissionType)).Cast<MissionType>());
			if (MissionsCurrentLevels == null)
			{
				MissionsCurrentLevels = new Dictionary<MissionType, int>();
				for (int i = 0; i < AllMissionTypesList.Count; i++)
				{
					MissionsCurrentLevels.Add(AllMissionTypesList[i], 1);
				}
			}
			if (MissionsCurrentLevels.Count < AllMissionTypesList.Count)
			{
				for (int i = MissionsCurrentLevels.Count; i < AllMissionTypesList.Count; i++)
				{
					MissionsCurrentLevels.Add(AllMissionTypesList[i], 1);
				}
			}
		}
	}
}
