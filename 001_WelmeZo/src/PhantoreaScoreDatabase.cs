using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class PhantoreaScoreDatabase
	{
		Dictionary<Player, int> ScoreDictonary;

		public PhantoreaScoreDatabase()
		{
			ScoreDictonary = new Dictionary<Player, int>();
			fillWithPlaceHolders();
		}

		private void fillWithPlaceHolders()
		{
			Player p = new Player();
			p.Name = "Ava";
			TryAddScore(p, 500);
			p = new Player();
			p.Name = "Ben";
			TryAddScore(p, 400);
			p = new Player();
			p.Name = "Cleo";
			TryAddScore(p, 300);
			p = new Player();
			p.Name = "Dana";
			TryAddScore(p, 100);
			p = new Player();
			p.Name = "Eli";
			TryAddScore(p, 200);
			p = new Player();
			p.Name = "Eli";
			TryAddScore(p, 50);
		}

		public List<KeyValuePair<Player, int> > playersSortedByScore(int limit)
		{
			List<KeyValuePair<Player, int> > list;
			if (limit == 0)
				list = (from pair in ScoreDictonary orderby pair.Value descending select pair).ToList();
			else
				list = (from pair in ScoreDictonary orderby pair.Value descending select pair).Take(limit).ToList();
			return list;
		}

		public int getScore(Player p)
		{
			return ScoreDictonary[p];
		}

		public int getCount()
		{
			return ScoreDictonary.Count;
		}

		public bool TryAddScore(Player player, int score)
		{
			if (!ScoreDictonary.ContainsKey(player))
			{
				ScoreDictonary.Add(player, score);
				return true;
			}
			else
			{
				if(ScoreDictonary[player] < score)
				{
					ScoreDictonary[player] = score;
					return true;
				}
			}
			return false;
		}
	}
}
