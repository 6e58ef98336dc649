/*
 * Drives the host from a saved player with a drone: the developer code typed into Settings, the
 * debug switch, a reconnect, an action, eight IR bytes of 5, then two academy visits using the
 * DEBUG button at 90 45; afterwards it checks the overlay, a sound, a calibration and that the
 * last screen holds DroneAcademySimulatorHoldBase.
 */
using System;
using System.Linq;
using Xunit;

namespace WelmeZo.Tests
{
    // The developer tools, from the start as a user reaches them: the developer code, the debug overlay turned on in
    // Settings, and the DEBUG button that unlocks the academy's levels.
    public class DeveloperToolsTests
    {
        [Fact]
        public void TheDeveloperCodeOpensTheDebugOverlayAndTheAcademysDebugButton()
        {
            var home = HostRun.NewHome();
            HostRun.Save(home, new Player { Name = "Pilot", WasLast = true, PrivacyAccepted = true, Drone = "DNB000123" });
            string settings = "tap 1860 1025\nwait 0.5\n", back = "tap 45 1025\nwait 0.5\n";
            var output = HostRun.Run(settings + "drag 960 200 960 800\nwait 0.3\ntap 1745 301\nwait 0.5\n" + HostRun.Type("DEV53PASSWORD")
                + "tap 1160 790\nwait 0.5\n" + back + settings + "tap 50 50\nwait 0.3\n" + back + "wait 5\ntap 1035 390\n"
                + string.Concat(Enumerable.Repeat("ir 5\nwait 0.2\n", 8)) + "dump\ntap 960 100\nwait 1\ntap 610 540\nwait 1\n"
                + "tap 1210 540\nwait 1\ntap 90 45\nwait 0.5\ntap 1210 540\nwait 1.5\ndump\nquit\n", home);
            // The four spaces match DebugLayer two levels deep in a dump, so the overlay checks
            // read only from that dump onward.
            var overlay = output.Substring(output.IndexOf("    DebugLayer"));
            Assert.Contains("\"57104\"", overlay);
            Assert.Contains("\"DNB000123\"", overlay);
            // Eight IR commands each send byte 5, and the overlay shows the last one in binary and
            // decimal.
            Assert.Contains("\"bits: 00000101 byte: 5\"", overlay);
            Assert.Contains("media: play Sounds/Charged.mp3", output);
            Assert.Contains("drone: accelerometer calibration", output);
            Assert.Contains("  DroneAcademySimulatorHoldBase", output.Substring(output.LastIndexOf("CCScene")));
        }
    }
}
