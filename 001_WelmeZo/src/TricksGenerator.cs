/*
 * Creates the full trick catalogue in a fixed order, with only the front flip and the Christmas
 * effect unlocked. It also tops up a player's trick list with the entries beyond its current count
 * and re-sorts that list by cost, as MissionSystem does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace WelmeZo
{
	public static class TricksGenerator
	{
		public static List<TrickBase> GenerateTricks()
		{
			List<TrickBase> TrickList = new List<TrickBase>();

			var frontflip = new FlipFront();
			frontflip.Unlock();
			TrickList.Add(frontflip);
			TrickList.Add(new FlipBack());
			TrickList.Add(new FlipRight());
			TrickList.Add(new FlipLeft());
			TrickList.Add(new PoliceEffect());
			TrickList.Add(new FrontLedEffect());
			TrickList.Add(new StealthModeEffect());
			TrickList.Add(new Rotate180());
			TrickList.Add(new RotateExtreme());
			TrickList.Add(new FrontLedStrobeEffect());
			TrickList.Add(new ColorStrobeEffect());
			TrickList.Add(new RPYColorWheel());
			TrickList.Add(new RainbowEffect());
			TrickList.Add(new WeaponDrop());
			TrickList.Add(new WeaponFlip());
			TrickList.Add(new WeaponFreeze());
			TrickList.Add(new WeaponKick());
			TrickList.Add(new WeaponMachineGun());
			TrickList.Add(new WeaponRotate());
			TrickList.Add(new HandStartEffect());

			var christmasEffect = new ChristmasEffect();   
			christmasEffect.Unlock();
			TrickList.Add(christmasEffect);
			return TrickList;
		}

		public static void AddNewLevelsToPlayer(Player player)
		{
			List<TrickBase> TrickList = TricksGenerator.GenerateTricks();
			if (player.PlayerMissionSystem.TrickList.Count < TrickList.Count)
			{
				int pLevels = player.PlayerMissionSystem.TrickList.Count;
				// Copies by index, so only tricks appended at the end of GenerateTricks reach
				// existing players, and they arrive with the unlocked state set there: a player
				// holding 20 tricks would get the Christmas effect already unlocked.
				for (int i = pLevels; i < TrickList.Count; i++)
				{
					player.PlayerMissionSystem.TrickList.Add(TrickList[i]);
				}
			}
			player.PlayerMissionSystem.TrickList.Sort((x, y) => x.Cost.CompareTo(y.Cost));
		}
	}
}
