using System.Linq;
using Xunit;

namespace WelmeZo.Tests
{
    // The drone academy from the start: a simulator level flown by tilt, a real level flown with the simulated drone, the
    // emergency level's shakes, and the unlocks the scores give.
    public class AcademyTests
    {
        // IntroLayer's GAME and the academy, once the saved drone has reconnected; the academy's current level (the middle of
        // the list); the level's take-off and land button; PopUpWindow's Try again and Next; the back icon.
        const string Academy = "wait 6\ntap 960 100\nwait 1\ntap 610 540\nwait 1\n", Level = "tap 960 540\nwait 1\n", Launch = "tap 960 72\n",
            TryAgain = "tap 1040 550\nwait 1\n", Next = "tap 1093 550\nwait 1\n", Back = "tap 45 1025\nwait 1\n",
            Shakes = "tilt 0 60\nwait 0.3\ntilt 0 -60\nwait 0.3\ntilt 0 60\nwait 0.3\ndump\ntilt 0 -60\nwait 1.5\n";

        // A saved player who passed the levels before `level`, which is open.
        static string Home(int level, string drone = "DNB000123", bool dev = false)
        {
            var player = new Player { Name = "Pilot", WasLast = true, PrivacyAccepted = true, Drone = drone, DevPasswordSet = dev };
            // Levels 0 through `level` are unlocked, and only the ones before `level` get 3 stars,
            // so `level` is open but unpassed. For example, Home(2) scores levels 0 and 1 at 3 and
            // leaves level 2 at 0.
            for (int i = 0; i <= level; i++)
            {
                player.PlayerLevels.GetLevelByID(i).Unlock();
                player.PlayerLevels.GetLevelByID(i).SetScore(i < level ? 3 : 0);
            }
            var home = HostRun.NewHome();
            HostRun.Save(home, player);
            return home;
        }

        static string Repeat(string command, int times) => string.Concat(Enumerable.Repeat(command, times));

        // The level with its tutorial stepped through to its end.
        static string Tutorial(int scenes) => Level + Repeat("tap 1110 83\nwait 0.3\n", scenes);

        /// <summary>
        /// Counts the active-star sprites on the last screen: n stars split it into n + 1 pieces,
        /// so three stars give 3.
        /// </summary>
        static int Stars(string output) => HostRun.LastDump(output).Split("80x80 [images/HDGraphic/star-active.png]").Length - 1;

        [Fact]
        public void TheHoldBaseSimulatorIsFlownByTiltOverTheBaseToItsStars()
        {
            var output = HostRun.Run(Academy + Tutorial(6) + Launch + "wait 1.5\ntilt 2 0\nwait 1.6\ntilt -2 0\nwait 1.08\ntilt 0 0\nwait 11\n" +
                Launch + "wait 3\ndump\nquit\n", Home(1));
            Assert.Contains("tts: Your score is 100 You can land now.", output);
            // The bare announcement, which the score line doesn't contain, must come exactly once.
            Assert.Equal(1, output.Split("tts: You can land now.").Length - 1);
            Assert.Contains("\"WELL DONE! YOU PASSED THE MISSION. \"", HostRun.LastDump(output));
            Assert.NotEqual(0, Stars(output));
        }

        [Fact]
        public void TheAutoAltitudeRealLevelAsksForTheDroneAndFliesItUpAndDownToItsStars()
        {
            var output = HostRun.Run(Academy + Tutorial(6) + "wait 1\ndump\ntap 1260 885\nwait 5\n" + Launch + "wait 3.5\n" +
                Repeat("drag 180 540 180 800\n", 15) + Repeat("drag 180 540 180 280\n", 15) + Launch + "wait 9\ndump\nquit\n", Home(4, null, true));
            Assert.Contains("\"CONNECT YOUR DRONE\"", output);
            Assert.Contains("drone: take-off", output);
            Assert.Contains("tts: Bottom reached", output);
            Assert.Contains("drone: landed", output);
            Assert.Contains("\"WELL DONE! YOU PASSED THE MISSION. \"", HostRun.LastDump(output));
            Assert.NotEqual(0, Stars(output));
        }

        [Fact]
        public void LandingDuringTheTakeOffCancelsTheTakeOffsAltitudeHold()
        {
            var output = HostRun.Run(Academy + Tutorial(8) + Launch + "wait 1.2\ndump\n" + Launch + "wait 4\nquit\n", Home(2));
            // The first dump is taken 1.2 s after take-off, so the drone must already be flying
            // before it, and no altitude hold may follow it.
            int landing = output.IndexOf("CCScene");
            Assert.InRange(output.IndexOf("drone: flying"), 0, landing);
            Assert.DoesNotContain("drone: altitude hold", output.Substring(landing));
            Assert.Contains("drone: landed", output.Substring(landing));
        }

        [Fact]
        public void TheEmergencyLevelStopsTheDroneOnTheFourthShakeWithThreeStars()
        {
            var output = HostRun.Run(Academy + Tutorial(2) + Shakes + "dump\nquit\n", Home(0));
            // The first dump comes after three shakes. No pop-up may appear between it and the
            // last dump, and the stop must come after it, on the fourth shake.
            int threeShakes = output.IndexOf("CCScene");
            Assert.DoesNotContain("PopUpWindow", output.Substring(threeShakes, output.LastIndexOf("CCScene") - threeShakes));
            Assert.True(output.IndexOf("drone: emergency stop") > threeShakes);
            Assert.Equal(3, Stars(output));
        }

        [Fact]
        public void APassedLevelUnlocksTheNextOneForGoodAndALockedOneStaysShut()
        {
            var home = Home(0);
            // Next, then a tap on a level further along: that level must stay shut and the
            // academy's list must still show.
            var first = HostRun.Run(Academy + Tutorial(2) + Shakes + Next + "tap 1210 540\nwait 1\ndump\nquit\n", home);
            Assert.DoesNotContain("AcademyRealHold", first);
            Assert.Contains("DroneAcademyLayer", HostRun.LastDump(first));

            // This run reuses the home, so it sees only what the first run saved.
            var again = HostRun.Run(Academy + "dump\n" + Level + "quit\n", home);
            Assert.Contains("\"3 of 24\"", again);
            Assert.Contains("analytics: screen AcademySimulateHold", again);
        }

        [Fact]
        public void TheLastLevelGivesItsCreditsOnceAndOpensFreeRideAndMultiplayer()
        {
            // The manual throttle held on the default settings: full up (past the stick's end) for 3 s, then just under hover for
            // 8 s while the drone settles between the lines; let go, it drops and lands.
            var flight = "drag 200 249 200 2000 3\ndrag 200 249 200 345 8\nwait 3\n";
            // The leading dump shows the intro before the last level. FREE RIDE must be absent
            // from everything up to the final screen.
            var output = HostRun.Run("dump\n" + Academy + Tutorial(5) + flight + TryAgain + flight + Next + Back + Back + "dump\nquit\n", Home(7));
            Assert.DoesNotContain("\"FREE RIDE\"", output.Substring(0, output.LastIndexOf("CCScene")));
            // The pilot text shows on both passes, but the credits sound plays only once.
            Assert.Equal(2, output.Split("certified drone pilot").Length - 1);
            Assert.Equal(1, output.Split("media: play Sounds/moneyIn.mp3").Length - 1);
            Assert.Contains("\"FREE RIDE\"", HostRun.LastDump(output));
            Assert.Contains("\"MULTIPLAYER\"", HostRun.LastDump(output));
        }
    }
}
