/*
 * Each test saves a pilot home with HostRun.Pilot, sometimes changing the player first, and builds
 * a host script from the shared fragments. FreeFlight always comes first, so the drone is
 * connected and manual free ride is chosen before any other tap. HostRun.Run plays the script, and
 * the assertions read the printed drone, media and tts lines and the dumped screens. Where it
 * matters, they also check the player HostRun.Read loads back from the same home. Order checks
 * compare IndexOf positions, so a missing line (-1) fails any range that starts at 0.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WelmeZo.Tests
{
    // Free flight through the host with the simulated drone connected: the control screen, tricks and weapons, the shop,
    // the missions and the yaw calibration.
    public class FreeFlightTests
    {
        // The drone connects; FREE RIDE, Manual; the take-off button (the land button and the stop button sit there too).
        const string FreeFlight = "wait 6\ntap 710 100\nwait 1\ntap 835 540\nwait 2\n", TakeOff = "tap 960 72\nwait 4\n",
            Top = "tap 1900 600\nwait 0.5\n", Bottom = "tap 1900 490\nwait 0.5\n", Shop = "tap 1770 1025\nwait 1\n", Exit = "tap 45 1025\nwait 1\n";

        [Fact]
        public void AutoTakeOffTiltAndAutoLandFlyTheDroneAndBackReturnsToTheChoice()
        {
            // The second tap 960 72 hits the land button, which shares the take-off button's spot;
            // wait 9 leaves time to land before Exit.
            var output = HostRun.Run(FreeFlight + TakeOff + "dump\ntilt 10 -5\nwait 1\ntap 960 72\nwait 9\n" + Exit + "dump\nquit\n", HostRun.Pilot());
            Assert.Contains("drone: take-off", output);
            Assert.Contains("drone: flying", output);
            Assert.Contains("drone: altitude hold 1000", output);
            Assert.Contains("\"TAP THE LAND BUTTON TO BRING THE DRONE DOWN\"", output);
            // The tilt 10 -5 is expected to give exactly these rc values; 127 is what axes carry
            // when nothing moves them (see the neutral line in the manual test).
            Assert.Contains("drone: rc roll 155 pitch 113 yaw 127", output);
            Assert.Contains("drone: vertical speed 112", output);
            Assert.Contains("drone: landed", output);
            // LastDump starts at the last "CCScene", so only the screen dumped after Exit is
            // checked, not the flying screen dumped earlier.
            Assert.Contains("\"CHOOSE CONTROL MODE\"", HostRun.LastDump(output));
        }

        [Fact]
        public void ManualStickSetsTheThrottleAndReleasingItLowOrShakingThePhoneStopsTheMotors()
        {
            // Two shakes, each a 60 degree tilt held 0.2 s and then levelled again.
            var shakes = string.Concat(Enumerable.Repeat("tilt 60 0\nwait 0.2\ntilt 0 0\nwait 0.2\n", 2));
            // With Autoaltitude off, the stick drives the throttle directly. The second drag ends
            // 5 px from where it starts, so the stick is let go low.
            var output = HostRun.Run(FreeFlight + "drag 135 340 135 520\nwait 1\n" + "drag 135 340 135 345\nwait 1\n" + shakes + "wait 0.5\nquit\n",
                HostRun.Pilot(p => p.Autoaltitude = false));
            // Neutral roll, pitch and yaw with a nonzero throttle digit show that the drag alone
            // set the throttle.
            Assert.Matches(new Regex("drone: rc roll 127 pitch 127 yaw 127 throttle [1-9]"), output);
            // shaken is the first rc line of a shake's tilt; if it never shows, it is -1 and the
            // range below cannot hold.
            var shaken = output.IndexOf("drone: rc roll 167");
            // The first emergency stop, from releasing the stick low, must come before any shake.
            Assert.InRange(output.IndexOf("drone: emergency stop"), 0, shaken);
            // A later stop must follow the shake.
            Assert.True(output.LastIndexOf("drone: emergency stop") > shaken);
        }

        [Fact]
        public void TrickButtonsFireTheirTricksAndAnIRHitMovesTheDroneOncePerCooldown()
        {
            var home = HostRun.Pilot(p =>
            {
                // Each parenthesised assignment yields the trick just put on the button, so Unlock
                // acts on that same trick.
                var tricks = p.PlayerMissionSystem;
                (tricks.TopTrick = tricks.GetTrickByName("RPY Color Wheel 2")).Unlock();
                (tricks.BottomTrick = tricks.GetTrickByName("Drop")).Unlock();
                // Hand Start is only unlocked here; the shop tap in the script puts it on the top
                // button.
                tricks.GetTrickByName("HandStart").Unlock();
            });
            // The colour wheel is left on a while: its first turn loads OpenCV. Then Hand Start goes on the top button
            // in the shop and takes off instead of the take-off button.
            var output = HostRun.Run(FreeFlight + Top + "wait 2\n" + Top + "wait 4\n" + Shop + "tap 160 875\nwait 0.5\n" + Top + Exit + Top +
                "wait 6\n" + Bottom + "ir 116\nwait 1\nir 122\nwait 2\nir 124\nwait 1.5\nquit\n", home);
            Assert.Contains("drone: led left 0,4,4 right 0,4,4", output); // the colour wheel of the level drone: cyan
            // Hand start must appear, and before flying; lower bound 0 also rejects a missing
            // line.
            Assert.InRange(output.IndexOf("drone: hand start"), 0, output.IndexOf("drone: flying"));
            Assert.DoesNotContain("drone: take-off", output);
            Assert.Contains("drone: ir send 120", output);
            Assert.Contains("drone: flip 3", output);
            Assert.Contains("drone: led left 7,3,0 right 7,3,0", output);
            Assert.DoesNotContain("yaw 614", output);
            // The IR hits move the roll 40 either side of 127: 127 + 40 = 167 and 127 - 40 = 87.
            Assert.Contains("drone: rc roll 167 pitch 127", output);
            Assert.Contains("drone: rc roll 87 pitch 127", output);
        }

        [Fact]
        public void TheShopRefusesATrickBeyondTheCreditsSellsOneWithinThemAndAssignsItSaved()
        {
            var home = HostRun.Pilot();
            // The first shop tap asks for a trick beyond the credits and the second buys one; tap
            // 1645 50 follows each.
            var output = HostRun.Run(FreeFlight + Shop + "tap 160 355\nwait 0.5\ntap 1645 50\nwait 0.5\ntap 240 875\nwait 0.5\ntap 1645 50\nwait 0.5\n" + Top + Exit + Top + "dump\nquit\n", home);
            var sold = output.IndexOf("media: play Sounds/moneyOut.mp3");
            // The refusal sound must play before the sale sound.
            Assert.InRange(output.IndexOf("media: play Sounds/outOfMoney.mp3"), 0, sold);
            // Only output after the sale is searched, so these unlit LEDs come from the trick
            // bought.
            Assert.Contains("drone: led left 0,0,0 right 0,0,0", output.Substring(sold));
            Assert.Contains("[images/MissionSystemImages/TrickLogos/stealthMode.png]", HostRun.LastDump(output));
            var player = HostRun.Read(home).Single();
            // The pilot starts with 1000 credits (the mission test ends at 1300 after +300), so
            // this sale spends them all.
            Assert.Equal(0, player.PlayerMissionSystem.Currency);
            Assert.Equal("StealthMode", player.PlayerMissionSystem.TopTrick.TrickName);
            Assert.True(player.PlayerMissionSystem.TopTrick.Unlocked);
        }

        [Fact]
        public void ADistanceMissionFlownByTiltEndsDoneAndAwardsItsCreditsSaved()
        {
            var home = HostRun.Pilot();
            var output = HostRun.Run(FreeFlight + "tap 1615 540\nwait 1\ntap 960 490\nwait 1\ndump\ntap 960 50\nwait 4\n" + TakeOff +
                "tilt 20 0\nwait 7\ntilt 0 0\nwait 10\ndump\ntap 1720 60\nwait 1\ndump\nquit\n", home);
            // The doubled backslash matches the escaped newline the dump prints inside a text.
            Assert.Contains("\"Fly 100 meters\\nwithin 60 seconds.\"", output);
            Assert.Contains("tts: Mission completed", output);
            // Substring throws if MissionFinishedLayer never appears, failing the test.
            var finished = output.Substring(output.IndexOf("MissionFinishedLayer"));
            Assert.Contains("\"DONE!\"", finished);
            Assert.Contains("\"+300 CREDITS\"", finished);
            Assert.Contains("\"1300\"", HostRun.LastDump(output));
            var missions = HostRun.Read(home).Single().PlayerMissionSystem;
            Assert.Equal(1300, missions.Currency);
            // The saved list must hold exactly these three missions, in this order.
            Assert.Equal(new[] { "Speed 1", "Height 1", "Flips 1" }, missions.MissionList.Select(m => m.MissionName));
        }

        [Fact]
        public void TheCalibratedYawTurnsTheDroneAtTakeOffAndLaterTurnsWrapAround()
        {
            var home = HostRun.Pilot();
            // The drag turns the calibration joystick before take-off; three ir 122 lines follow
            // 0.25 s apart.
            var output = HostRun.Run(FreeFlight + "tap 195 540\nwait 1\ndump\n" + Exit + "drag 250 600 250 700\nwait 1\n" + TakeOff + "ir 122\nwait 0.25\nir 122\nwait 0.25\nir 122\nwait 1.5\nquit\n", home);
            Assert.Contains("\"ROTATE THE JOYSTICK UNTIL THE ON-SCREEN DRONE MATCHES YOUR DRONE\"", output);
            Assert.Contains("MatchOrientationTutorialScene", output);
            Assert.Contains("drone: rc roll 127 pitch 127 yaw 524", output); // 90 degrees
            Assert.Contains("drone: rc roll 127 pitch 127 yaw 344", output); // 90 + 180 = -90 degrees
            // The calibration run must leave this flag true in the saved player.
            Assert.True(HostRun.Read(home).Single().YawCalibrationFirstTime);
        }
    }
}
