using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocosSharp;
using WelmeZo.Droid;
using Xunit;

namespace WelmeZo.Tests
{
    // Base Conquer and Phantorea Quest from the start: a saved player with the academy done and the drone, which GameLayer's
    // timer connects; the base's infrared comes through the drone (the host's "ir"), the hand-held drone's tilt from the host's "hand".
    public class SinglePlayerGamesTests
    {
        // IntroLayer's GAME; ChooseSinglePlayerGameLayer's Base Conquer and Phantorea; the level list's Level 1 and 2; the
        // tutorial's exit; the take-off button; BaseConquerFinishedLayer's OK.
        const string Game = "wait 6\ntap 960 100\nwait 1\n", BaseConquer = "tap 860 540\nwait 1\n", Phantorea = "tap 1360 540\nwait 1\n",
            Level1 = "tap 710 540\nwait 1\n", Level2 = "tap 960 540\nwait 1\n", Exit = "tap 45 1025\nwait 1\n", TakeOff = "tap 960 72\nwait 3\n",
            Ok = "tap 1720 60\nwait 1\n";

        /// <summary>
        /// Index 0 is the text before the first dump, so n counts dumps from 1.
        /// </summary>
        static string Dump(string output, int n) => output.Split("CCScene (")[n];

        [Fact]
        public void BaseConquerWonOverTheBasesInfraredGivesTheRewardAndStarsAndUnlocksTheNextLevel()
        {
            var home = HostRun.Pilot();
            var output = HostRun.Run(Game + BaseConquer + Level2 + Level1 + "dump\n" + Exit + TakeOff + "ir 129\nwait 0.25\nir 129\nwait 0.3\n" +
                "tap 1934 600\nwait 0.5\nir 128\nwait 10\ndump\n" + Ok + "dump\n" + Level2 + "quit\n", home);
            Assert.Contains("BaseConquerDontCharge", Dump(output, 1));
            Assert.Contains("drone: take-off", output);
            Assert.Contains("drone: ir send 50", output);
            Assert.Contains("tts: Base killed", output);
            Assert.Contains("\"DONE!\"", Dump(output, 2));
            Assert.Contains("\"+100 CREDITS\"", Dump(output, 2));
            // Three active stars in the dump after OK match the saved LevelScore of 3.
            Assert.Equal(3, Dump(output, 3).Split("star-active").Length - 1);
            // The level 2 screen opens only after the result, which needed the unlock.
            Assert.True(output.IndexOf("screen BaseConquer2") > output.IndexOf("\"DONE!\""));
            var levels = HostRun.Read(home).Single();
            Assert.Equal(3, levels.BaseConquerLevels.Levels[0].LevelScore);
            Assert.True(levels.BaseConquerLevels.Levels[1].Unlocked);
            // 1000 starting credits plus the 100 reward gives 1100. The lost game below keeps
            // 1000.
            Assert.Equal(1100, levels.PlayerMissionSystem.Currency);
        }

        // The base shoots on its own (20 % a second at level 2); then it reports hitting the drone until the lives are gone.
        [Fact]
        public void BaseConquerLostGivesNoRewardNorStarsAndTheNextLevelStaysLocked()
        {
            // Level 2 is unlocked in advance so the Level2 tap opens it.
            var home = HostRun.Pilot(p => { p.BaseConquerFirstTime = true; p.BaseConquerLevels.Levels[1].Unlock(); });
            // 60 reports 0.2 s apart take 12 s.
            var output = HostRun.Run(Game + BaseConquer + Level2 + TakeOff + "wait 30\n" + string.Concat(Enumerable.Repeat("ir 131\nwait 0.2\n", 60)) +
                "wait 6\ndump\n" + Ok + "tap 1210 540\nwait 1\nquit\n", home);
            Assert.Contains("drone: ir send 224", output);
            Assert.Contains("tts: Player died", output);
            var finished = Dump(output, 1);
            Assert.Contains("\"YOU FAILED!\"", finished);
            Assert.Contains("\"TRY AGAIN\"", finished);
            // A loss shows no reward line at all.
            Assert.DoesNotContain("CREDITS", finished);
            Assert.DoesNotContain("screen BaseConquer3", output);
            var saved = HostRun.Read(home).Single();
            Assert.Equal(0, saved.BaseConquerLevels.Levels[1].LevelScore);
            // Index 2 is level 3, the one whose screen must never open.
            Assert.False(saved.BaseConquerLevels.Levels[2].Unlocked);
            Assert.Equal(1000, saved.PlayerMissionSystem.Currency);
        }

        // The base is beaten when either bit says so; the codes the app has the drone send (its shot, the base's shot) are not read as the base's.
        [Fact]
        public void TheBaseIsBeatenByEitherBitAndTheDronesOwnShotsAreNotTheBases()
        {
            Assert.False(BaseConquerBaseIRMessage.CreateBaseMessage(193).BaseAlive);
            Assert.Null(BaseConquerBaseIRMessage.CreateBaseMessage(BaseConquerDroneIRMessage.CreateDroneShotMessage(2)));
            Assert.Null(BaseConquerBaseIRMessage.CreateBaseMessage(BaseConquerDroneIRMessage.CreateBaseShotMessage(0)));
        }

        [Fact]
        public void PhantoreaQuestWithDroneControlFliesTheShipByTheDroneTiltedInTheHandAmongEnemies()
        {
            var output = HostRun.Run(Game + Phantorea + "dump\ntap 780 540\nwait 1\ntap 1110 83\nwait 0.5\ntap 860 540\nwait 0.5\ntap 72 540\nwait 3\n" +
                "hand 20 0\nwait 1\nhand 0 0\nwait 3\ndump\nquit\n", HostRun.Pilot());
            Assert.Contains("\"DRONE CONTROL\"", Dump(output, 1));
            Assert.Contains("\"DEVICE CONTROL\"", Dump(output, 1));
            var game = Dump(output, 2);
            Assert.Contains("analytics: screen PhantoreaQuest", output);
            Assert.DoesNotContain("drone: take-off", output);
            // The dump prints a node's position as "(x, y"; the ship must be past 400 after a
            // second of tilting in the hand.
            var x = float.Parse(game.Split("PlayerDrone (")[1].Split(',')[0]);
            Assert.True(x > 400, game);
            Assert.Contains("EnemyDrone (", game);
            Assert.Contains("GroundBase (", game);
            Assert.DoesNotContain("\"SCORE: 0\"", game);
        }

        // Phantorea ends only when enemies destroy the drone, which takes minutes of random play; so the game runs here in a
        // scene of its own, with the services MainActivity sets up, and the drone takes its last hit after the take-off.
        [Fact]
        public void PhantoreaEndsWhenTheDroneIsDestroyedWithTheScoreTableAndItsCredits()
        {
            // The globals and HOME belong to the whole process. The lock keeps code that locks the
            // same type from seeing them mid-change.
            lock (typeof(GlobalVariables))
            {
                var before = Environment.GetEnvironmentVariable("HOME");
                var home = HostRun.NewHome();
                Environment.SetEnvironmentVariable("HOME", home);
                // The player is read back from this home at the end, so its Documents folder must
                // exist before the game saves.
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                var player = new Player { Name = "Pilot" };
                GlobalVariables.AppUsers = new List<Player> { player };
                GlobalVariables.CurrentPlayer = player;
                GlobalVariables.AudioEngine = new AudioPlayer_Android(Android.App.Application.Context);
                GlobalVariables.imu = new IMUControl_Android(null);
                App.SetAdapter(new Bluetooth_Android_Native(null, null, null));
                var view = new CCGameView { DesignResolution = new CCSize(1920, 1080) };
                var scene = new CCScene(view);
                scene.AddChild(GlobalVariables.IndicatorLayer = new TopIndicatorLayer());
                var game = new EndlessGame();
                scene.AddChild(game);
                view.RunWithScene(scene);
                // Ticks at 60 a second: Play(14) runs 840 ticks.
                void Play(float seconds) { for (int i = 0; i < seconds * 60; i++) view.Tick(1 / 60f); }
                // The same two points the hosted Phantorea run taps last before flying.
                foreach (var at in new[] { new CCPoint(860, 540), new CCPoint(72, 540) })
                {
                    view.TouchBegan(1, at);
                    view.TouchEnded(1, at);
                }
                Play(14); // a point a second; the first enemies leave the screen (taking ten) later
                game.Children.OfType<PlayerDrone>().Single().DroneHit(100);
                Play(3);
                // Restored before the asserts, so a failing assert does not leave HOME changed.
                Environment.SetEnvironmentVariable("HOME", before);
                int score = game.Children.OfType<PlayerDrone>().Single().DroneScore;
                Assert.Single(game.Children.OfType<PhantoreaScoreTable>());
                // About 14 s at a point a second should give at least 10.
                Assert.True(score >= 10);
                // One credit per ten points, using integer division: a score of 14 gives 1001.
                Assert.Equal(1000 + score / 10, player.PlayerMissionSystem.Currency);
                Assert.Equal(score, HostRun.Read(home).Single().PhantoneraScoreDatabase.playersSortedByScore(0).Single(s => s.Key.Name == "Pilot").Value);
            }
        }
    }
}
