/*
 * Two kinds of test. DroneLinkTests runs the whole app through the host against the simulated
 * drone and searches its printed drone:, tts: and dump lines. DroneProtocolTests feeds hand-built
 * frames straight into BLEMessages. Each end-to-end test builds a fresh home with a saved player,
 * runs a script and reads the final screen through LastDump. The protocol class sits in a named
 * xUnit collection so its tests never run alongside each other.
 */
using System.Collections.Generic;
using System.Linq;
using Drone;
using WelmeZo.Droid;
using Xunit;

namespace WelmeZo.Tests
{
    // The drone over Bluetooth LE, driven through the host against the simulated drone: connect, status, firmware,
    // calibrations, the error replies and the developer's serial number and name.
    public class DroneLinkTests
    {
        // IntroLayer's drone, settings and avatar icons; DroneConnectTable's refresh, first Connect and search-by-range button.
        const string DroneIcon = "tap 1760 1025\nwait 2.5\n", Settings = "tap 1860 1025\nwait 1\n", Avatar = "tap 135 945\nwait 1\n",
            Refresh = "tap 1875 1025\nwait 2.5\n", Connect = "tap 1260 885\nwait 5\n", ByRange = "tap 960 75\nwait 5\n";

        // A saved player; with a drone, GameLayer's timer connects it within a few seconds of the start.
        static string Home(string drone = null, bool dev = false)
        {
            var home = HostRun.NewHome();
            HostRun.Save(home, new Player { Name = "Pilot", WasLast = true, PrivacyAccepted = true, Drone = drone, DevPasswordSet = dev });
            return home;
        }

        /// <summary>
        /// Appending dump and quit makes every output end with the last screen's dump. A non-null
        /// error goes to the host as WELMEZO_DRONE_ERROR, which the host parses into the drone's
        /// fault; text that is not a number gives 0.
        /// </summary>
        static string Run(string script, string home, string error = null) =>
            HostRun.Run(script + "dump\nquit\n", home, error == null ? null : new Dictionary<string, string> { ["WELMEZO_DRONE_ERROR"] = error });

        [Fact]
        public void TheTableListsTheDroneConnectsItByButtonAndByRangeAndTheNameIsKeptForReconnecting()
        {
            var home = Home();
            // The saved player has no drone, so nothing connects on its own. Refresh and Connect
            // connect once, and the second DroneIcon with ByRange connects again, which gives the
            // two "drone: connected" lines counted below.
            var output = Run(DroneIcon + "dump\n" + Refresh + Connect + DroneIcon + ByRange, home);
            // The first DroneConnectTable in the output comes from the dump taken before any
            // connection, so the name and signal icon are read from the listed drone.
            var table = output.Substring(output.IndexOf("DroneConnectTable"));
            Assert.Contains("\"DNB000123\"", table);
            Assert.Contains("[images/APKA DATA/FREE FLIGHT/signal5.png]", table);
            Assert.Equal(2, output.Split("drone: connected").Length - 1);
            Assert.Contains("tts: Drone connected", output);
            Assert.DoesNotContain("DroneConnectTable", HostRun.LastDump(output));

            // The same home is reused, so the drone name saved by the first run lets the opening
            // timer reconnect during a bare 6 s wait.
            Assert.Contains("drone: connected", Run("wait 6\n", home));
        }

        [Fact]
        public void ConnectedTheIntroAcceptsTheFirmwareAndFreeFlightShowsTheDronesState()
        {
            var home = HostRun.NewHome();
            var player = new Player { Name = "Pilot", WasLast = true, PrivacyAccepted = true, Drone = "DNB000123" };
            player.PlayerLevels.Levels.Last().SetScore(3);
            HostRun.Save(home, player);
            var output = Run("wait 6\ndump\ntap 710 100\nwait 1\ntap 835 540\nwait 4\n", home);
            // The simulated drone was given the firmware image the app carries, so the version and
            // checksum it reports match, and no update layer opens.
            Assert.Contains("SW Version 112  FW CheckSum 57104", output);
            Assert.DoesNotContain("UpgradeFirmwareLayer", output);
            Assert.Contains("CCSprite (960,540) 50x50 [IntroScreen/DroneImage]", output);
            var screen = HostRun.LastDump(output);
            Assert.Contains("[images/APKA DATA/FREE FLIGHT/signal5.png]", screen);
            Assert.Contains("DroneStatusIndicator (960,955) 0x0\n      CCLabel (960,955) 86x22 \"DRONE OK\"", screen);
        }

        [Fact]
        public void TheUpdateWritesVerifiesAndStartsTheFirmwareToTheEnd()
        {
            var output = Run("wait 6\n" + Avatar + "tap 1110 550\nwait 1\ntap 960 75\nwait 20\n", Home("DNB000123"));
            Assert.Contains("drone: bootloader", output);
            // Split gives one more piece than there are matches, so Length - 1 counts the lines:
            // 128 block writes, each read back once.
            Assert.Equal(128, output.Split("drone: flash write").Length - 1);
            Assert.Equal(128, output.Split("drone: flash read").Length - 1);
            Assert.Contains("drone: reboot: firmware 112 checksum 57104", output);
            // The reboot at the end of the update drops the link, so the loss is spoken, yet the
            // final screen must not show the loss banner.
            Assert.Contains("tts: Drone connection lost", output);
            var screen = HostRun.LastDump(output);
            Assert.Contains("\"Status OK\"", screen);
            Assert.Contains("\"DONE\"", screen);
            Assert.DoesNotContain("DRONE CONNECTION LOST", screen);
        }

        [Fact]
        public void TheBarometerCalibrationWarmsTheDroneToTheEnd()
        {
            var output = Run("wait 6\n" + Settings + "tap 1745 740\nwait 1\ntap 760 70\nwait 8\n", Home("DNB000123"));
            Assert.Contains("drone: barometer calibration", output);
            Assert.Contains("drone: barometer calibrated", output);
            // The search starts at the calibration layer in the last dump, so the temperature and
            // DONE are matched inside that layer only.
            var layer = HostRun.LastDump(output).Substring(HostRun.LastDump(output).IndexOf("BarometerCalibrationLayer"));
            Assert.Contains("\"CURRENT TEMPERATURE (°C): 40\"", layer);
            Assert.Contains("\"DONE\"", layer);
        }

        [Fact]
        public void AnUncalibratedDroneOpensItsLayerWhoseCalibrateCalibratesIt()
        {
            // Fault "1" makes the drone report itself uncalibrated. The dump after 6 s records the
            // prompt, and the later taps start the calibration.
            var output = Run("wait 6\ndump\ntap 810 490\nwait 6.5\ntap 1110 490\nwait 1\n", Home("DNB000123"), "1");
            Assert.Contains("\"CALIBRATE YOUR DRONE ON FLAT, LEVEL GROUND\"", output);
            Assert.Contains("drone: accelerometer calibration", output);
            Assert.Contains("tts: Drone calibrated", output);
            Assert.DoesNotContain("DroneUncalibratedLayer", HostRun.LastDump(output));
        }

        [Theory]
        [InlineData("2", "BarometerCalibrationLayer")]
        [InlineData("4", "CheckMotorsLayer")]
        public void AnErrorReplyOpensItsLayerOverTheScreen(string error, string layer)
        {
            // Faults 2 and 4 each open a different layer. The expected text requires that layer as
            // TopIndicatorLayer's first child, two spaces deeper in the dump.
            var screen = HostRun.LastDump(Run("wait 6\n", Home("DNB000123"), error));
            Assert.Contains("  TopIndicatorLayer (960,540) 1920x1080\n    " + layer, screen);
        }

        [Fact]
        public void SetBluetoothLayerGivesTheDroneItsSerialNumberAndName()
        {
            // Settings, the debug switch at 50 50 and the back icon, so the developer entry at 810
            // 440 is on screen.
            var debugOn = Settings + "tap 50 50\nwait 0.5\ntap 45 1025\nwait 1\n";
            var output = Run("wait 6\n" + debugOn + "tap 810 440\nwait 1\ntap 1160 741\ntap 1160 741\nwait 0.5\ntap 960 540\nwait 4\n" + DroneIcon,
                Home("DNB000123", dev: true));
            Assert.Contains("drone: serial number 000002", output);
            Assert.Contains("drone: name DNB000002", output);
            Assert.Contains("\"DNB000002\"", HostRun.LastDump(output));
        }

        [Fact]
        public void LeavingSetBluetoothLayerBeforeTheNameIsSentKeepsTheLinkSending()
        {
            var debugOn = Settings + "tap 50 50\nwait 0.5\ntap 45 1025\nwait 1\n";
            // The back icon leaves the layer before its name is sent. A later calibration must
            // still reach the drone, and no serial number may ever be sent.
            var output = Run("wait 6\n" + debugOn + "tap 810 440\nwait 1\ntap 960 540\ntap 45 1025\nwait 3\ntap 1035 390\nwait 1\n",
                Home("DNB000123", dev: true));
            Assert.DoesNotContain("drone: serial number", output);
            Assert.Contains("drone: accelerometer calibration", output);
        }
    }

    // The app's parser (BLEMessages) fed the drone's notifications in-process; its state machine is static.
    [Collection("BLEMessages parser")]
    public class DroneProtocolTests
    {
        static byte[] Frame(byte command, params byte[] payload)
        {
            // A frame is "$D>", the payload length, the command, the payload and a checksum that
            // XORs every byte from the length up to the payload's end. Frame(170, 80, 39) gives 2
            // ^ 170 ^ 80 ^ 39 = 223, so the bytes are 36 68 62 2 170 80 39 223.
            var frame = new byte[] { (byte)'$', (byte)'D', (byte)'>', (byte)payload.Length, command }.Concat(payload).Append((byte)0).ToArray();
            for (int i = 3; i < frame.Length - 1; i++)
                frame[^1] ^= frame[i];
            return frame;
        }

        static (Bluetooth_Android_Native, BLEMessages) Link()
        {
            var bluetooth = new Bluetooth_Android_Native(null, null, null);
            return (bluetooth, new BLEMessages(bluetooth));
        }

        [Fact]
        public void AFrameWithABadChecksumIsDroppedAndTheNextOneRead()
        {
            var (bluetooth, messages) = Link();
            var bad = Frame(170, 5, 30);
            // Flipping the checksum's lowest bit makes it disagree with the XOR of the other
            // bytes.
            bad[^1] ^= 1;
            bluetooth.NotificationReceived(bluetooth, new NotificationReceivedEventArgs(bad));
            // The battery still reads 0, so the dropped frame set nothing. The next good frame's
            // first payload byte, 80, then shows in batteryPercentage.
            Assert.Equal(0, messages.MwGui.batteryPercentage);
            bluetooth.NotificationReceived(bluetooth, new NotificationReceivedEventArgs(Frame(170, 80, 39)));
            Assert.Equal(80, messages.MwGui.batteryPercentage);
        }

        [Fact]
        public void TheDronesReplySplitOverTwoNotificationsIsReadWhole()
        {
            var (bluetooth, messages) = Link();
            var notifications = new List<byte[]>();
            var drone = new SimulatedDrone("DNB000123", new byte[] { 112, 0 });
            drone.Connected(notifications.Add);
            // A request for command 102 with no payload: checksum 0 ^ 102 = 102, followed by four
            // zero bytes. The drone answers in two notifications, as the count below requires.
            drone.Written(new byte[] { (byte)'$', (byte)'D', (byte)'<', 0, 102, 102, 0, 0, 0, 0 });
            drone.Disconnected();
            Assert.Equal(2, notifications.Count);
            foreach (var notification in notifications)
                bluetooth.NotificationReceived(bluetooth, new NotificationReceivedEventArgs(notification));
            // az is checked only after both halves have been fed in order, so the value comes from
            // the reply read as a whole.
            Assert.Equal(512, messages.MwGui.az);
        }
    }
}
