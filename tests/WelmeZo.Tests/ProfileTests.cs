/*
 * Each test seeds a new home folder, runs the host with a script of taps, waits and dumps, and
 * then checks the printed scene tree, the players the program saved (read back with HostRun.Read),
 * or both. Taps are fixed pixel positions on the host's default 1920x1080 screen, so moving a
 * button in the game breaks the scripts that reach it. Several tests run the host twice on one
 * home to prove that a choice survives a restart. Labels are found in a dump by their quoted text,
 * and nodes by their type name followed by " (".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Xunit;

namespace WelmeZo.Tests
{
    // Profiles, first run, main menu, settings, language, codes and help, driven through the host as a user taps them.
    public class ProfileTests
    {
        // IntroLayer's avatar, settings and book icons; EditPlayerLayer's Logout and Done; Settings' Back, Language and Code
        // (once scrolled) and ApplyCodeLayer's OK.
        const string Avatar = "tap 135 945\nwait 0.5\n", Settings = "tap 1860 1025\nwait 0.5\n", Book = "tap 1660 1025\nwait 0.5\n",
            Logout = "tap 1060 55\nwait 0.5\n", Done = "tap 1252 55\nwait 0.5\n", Back = "tap 45 1025\nwait 0.3\n",
            Scroll = "drag 960 200 960 800\nwait 0.3\n", Language = "tap 1745 377\nwait 0.5\n", Code = "tap 1745 301\nwait 0.5\n", Ok = "tap 1160 790\nwait 0.5\n";

        /// <summary>
        /// Marks every player as having accepted the privacy policy, so the program opens past
        /// PrivacyPolicyLayer to the screen under test.
        /// </summary>
        static string Home(params Player[] players)
        {
            var home = HostRun.NewHome();
            foreach (var p in players)
                p.PrivacyAccepted = true;
            HostRun.Save(home, players);
            return home;
        }

        /// <summary>
        /// Cuts the output at the second "CCScene", keeping only the first dump; with fewer than
        /// two dumps the inner IndexOf gives -1 and Substring throws.
        /// </summary>
        static string FirstDump(string output) => output.Substring(0, output.IndexOf("CCScene", output.IndexOf("CCScene") + 1));

        [Fact]
        public void FirstPlayerIsTypedColouredAndSavedAndIntroShowsIt()
        {
            var home = HostRun.NewHome();
            // The name is typed in capitals on the game's keyboard and then confirmed, a colour is
            // picked, and the last tap leaves for the intro.
            var output = HostRun.Run("tap 1210 600\nwait 0.7\n" + HostRun.Type("PILOT") + "tap 1310 590\nwait 1\ntap 785 440\nwait 0.5\ntap 1050 365\nwait 0.5\ntap 960 50\nwait 1\ndump\nquit\n", home);
            Assert.Contains("IntroLayer", output);
            Assert.Contains("\"Pilot\"", output);
            var player = Assert.Single(HostRun.Read(home));
            // Typed as PILOT, the name is saved as "Pilot".
            Assert.Equal(("Pilot", CCColor3B.Green), (player.Name, player.GetColor()));
        }

        [Fact]
        public void TakenAndShortNamesAreRefusedWithTheirMessages()
        {
            var home = Home(new Player { Name = "Pilot7", WasLast = true });
            // After Logout the script starts a new player, types a name the saved player already
            // has, dumps, then types the two letters AB and dumps again.
            var output = HostRun.Run(Avatar + Logout + "tap 1115 690\nwait 0.5\ntap 1210 600\nwait 0.7\n" + HostRun.Type("PILOT7") + "tap 1310 590\nwait 0.3\ndump\n"
                + HostRun.Type("AB") + "tap 1310 590\nwait 0.3\ndump\nquit\n", home);
            Assert.Contains("\"Name already taken\"", output);
            // The short-name message must be in the last dump, so it is the second refusal that
            // shows there.
            Assert.Contains("\"Name too short (min. 3)\"", HostRun.LastDump(output));
            // Neither refused name is saved, so only the seeded player remains.
            Assert.Single(HostRun.Read(home));
        }

        [Fact]
        public void PrivacyPolicyShowsUntilAcceptedAndTheChoiceIsSaved()
        {
            var home = HostRun.NewHome();
            // Saved directly rather than through Home, so PrivacyAccepted stays false.
            HostRun.Save(home, new Player { Name = "Pilot7", WasLast = true });
            // The first run shows the policy and accepts it with the tap at 1110 100; the second
            // run on the same home no longer shows it, so the acceptance was saved.
            Assert.Contains("PrivacyPolicyLayer", HostRun.Run("wait 0.5\ndump\ntap 1110 100\nwait 0.3\nquit\n", home));
            Assert.DoesNotContain("PrivacyPolicyLayer", HostRun.Run("wait 0.5\ndump\nquit\n", home));
        }

        [Fact]
        public void PlayersAreSwitchedDeletedAndAddedAndTheChoiceSurvivesARestart()
        {
            var home = Home(new Player { Name = "Alpha", WasLast = true }, new Player { Name = "Bravo" });
            // The first run switches to Bravo and quits; the second run's first dump shows Bravo,
            // so the choice of last player survived the restart.
            HostRun.Run(Avatar + Logout + "tap 980 690\nwait 0.3\ntap 1110 50\nwait 0.5\nquit\n", home);
            var output = HostRun.Run("wait 0.5\ndump\n" + Avatar + Logout + "tap 700 690\nwait 0.3\ntap 810 50\nwait 0.3\ndump\ntap 1115 690\nwait 0.5\ndump\nquit\n", home);
            Assert.Contains("\"Bravo\"", FirstDump(output));
            Assert.Contains("\"Alpha removed\"", output);
            Assert.Contains("FirstLogLayer", HostRun.LastDump(output));
            // Deleting Alpha leaves only Bravo saved.
            Assert.Equal(new[] { "Bravo" }, HostRun.Read(home).Select(p => p.Name));
        }

        [Fact]
        public void ProfileShowsCreditsAndVersionAndDoneSavesTheColour()
        {
            var home = Home(new Player { Name = "Pilot7", WasLast = true });
            // The tap at 1873 838 picks a colour before Done.
            var output = HostRun.Run(Avatar + "dump\ntap 1873 838\nwait 0.3\n" + Done + "dump\nquit\n", home);
            Assert.Contains("\"MY PROFILE\"", output);
            Assert.Contains("\"1000\"", output);
            Assert.Contains("\"Version 1.0 Build 1\"", output);
            Assert.Contains("IntroLayer", HostRun.LastDump(output));
            // The saved colour is the second key, index 1, of the app-to-real colour dictionary.
            Assert.Equal(MultiplayerHelper.GenerateAppToRealColorDictionary().Keys.ElementAt(1), HostRun.Read(home)[0].GetColor());

            // A 19.5:9 screen gets the wide layout: Logout sits right of its centre.
            var tall = HostRun.Run(Avatar + "tap 1270 55\nwait 0.5\ndump\nquit\n", home, new Dictionary<string, string> { ["WELMEZO_SCREEN"] = "2340x1080" });
            Assert.Contains("LogLayer (", HostRun.LastDump(tall));
        }

        [Fact]
        public void SettingsAreSavedOnBackAndResetToDefaultsStays()
        {
            var home = Home(new Player { Name = "Pilot7", WasLast = true });
            // Three settings are changed and only Back follows, so the saved values show that
            // leaving Settings writes them.
            HostRun.Run(Settings + "tap 1125 517\nwait 0.2\ntap 1575 436\nwait 0.2\ntap 1745 208\nwait 0.2\n" + Back + "quit\n", home);
            var player = HostRun.Read(home)[0];
            Assert.Equal((PlayerControlSettings.Advanced, false), (player.CurrentPlayerSettings, player.CrashDetection));
            // Compared to two decimal places: 1.06 after the change.
            Assert.Equal(1.06f, player.TiltSensitivity, 2);

            // The tap at 1745 132 resets the settings, and Settings is then opened and left a
            // second time, so the defaults (0.71, crash detection on) must survive a later Back.
            HostRun.Run(Settings + "tap 1745 132\nwait 0.2\n" + Back + Settings + Back + "quit\n", home);
            player = HostRun.Read(home)[0];
            Assert.Equal(0.71f, player.TiltSensitivity, 2);
            Assert.True(player.CrashDetection);
        }

        [Fact]
        public void GermanChangesTheTextsAndIsKeptAfterARestart()
        {
            var home = Home(new Player { Name = "Pilot7", WasLast = true });
            // The Language entry is reached only after scrolling; the tap at 960 780 chooses
            // German.
            var output = HostRun.Run(Settings + Scroll + Language + "tap 960 780\nwait 0.3\n" + Back + Settings + "dump\nquit\n", home);
            Assert.Contains("\"DROHNENEINSTELLUNGEN\"", HostRun.LastDump(output));
            // A second run with no taps already shows German texts, so the language was saved.
            Assert.Contains("\"SPIEL\"", HostRun.Run("wait 0.5\ndump\nquit\n", home));
        }

        [Fact]
        public void AWrongCodeIsRefusedAndAKnownCodeUnlocksMultiplayer()
        {
            var output = HostRun.Run("dump\n" + Settings + Scroll + Code + HostRun.Type("NOPE") + Ok + Code + HostRun.Type("SASI2018") + Ok + Back + "dump\nquit\n",
                Home(new Player { Name = "Pilot7", WasLast = true }));
            // Before any code is entered, the first dump has no MULTIPLAYER entry.
            Assert.DoesNotContain("MULTIPLAYER", FirstDump(output));
            // The wrong code NOPE is refused with the error sound, which the host prints as a
            // media line.
            Assert.Contains("media: play Sounds/Error2.mp3", output);
            Assert.Contains("\"MULTIPLAYER\"", HostRun.LastDump(output));
        }

        [Fact]
        public void AHelpTopicStepsThroughItsScenesAndCloses()
        {
            // Each step taps Next and dumps, and the script takes five such steps after opening
            // the topic at 488 780.
            var next = "tap 1110 83\nwait 0.5\ndump\n";
            var output = HostRun.Run(Book + "tap 488 780\nwait 0.5\ndump\n" + string.Concat(Enumerable.Repeat(next, 5)) + "quit\n",
                Home(new Player { Name = "Pilot7", WasLast = true }));
            var scenes = new[] { "DroneStartPositionScene", "AutoAltitudeTakeoffScene", "BasicControlsSceneRoll", "BasicControlsScenePitch", "AutoAltitudeLandScene" };
            // Each scene's first appearance as a node; all must appear, and in the listed order.
            var at = scenes.Select(s => output.IndexOf(s + " (")).ToArray();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
            // After the last Next the tutorial window is closed and the guide is shown again.
            Assert.DoesNotContain("TutorialWindow", HostRun.LastDump(output));
            Assert.Contains("\"QUICK START GUIDE\"", HostRun.LastDump(output));
        }
    }
}
