using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CocosSharp;
using Xunit;

namespace WelmeZo.Tests
{
    // Multiplayer over UDP: the jobs run two instances of the program on this machine, one binding 127.0.0.2 and the other
    // 127.0.0.3, each broadcasting to the other. The tests share the ports, so they run one at a time.
    [Collection("Multiplayer ports")]
    public class MultiplayerTests
    {
        /// <summary>
        /// Two different loopback addresses, so each instance binds its own and sends to the
        /// other's; RunTwo swaps them for the guest.
        /// </summary>
        static readonly IPAddress Host = IPAddress.Parse("127.0.0.2"), Guest = IPAddress.Parse("127.0.0.3");

        // From the start of each: MULTIPLAYER, Player vs. Player, then the host CREATE and the guest JOIN.
        const string PlayerVsPlayer = "wait 5\ntap 1210 100\nwait 1\ntap 835 540\nwait 1\n";
        /// <summary>
        /// Joining waits 4 s after JOIN against Hosting's 1 s. Every later step in the scripts is
        /// timed from these, so changing one shifts all the taps that follow.
        /// </summary>
        const string Hosting = PlayerVsPlayer + "tap 835 540\nwait 1\n", Joining = PlayerVsPlayer + "tap 1085 540\nwait 4\n";
        // Closes the tutorial that opens the first time, then the guest taps READY.
        const string Ready = "tap 45 1025\nwait 1\ntap 1720 63\nwait 2\n";

        [Fact]
        public void TwoPlayersRaceThroughIrCheckpointsToTheResults()
        {
            // RACE, close the tutorial, START; both pass the default track's one red base (IR 129) once flying.
            var (host, guest) = RunTwo(Pilot("Anna", CCColor3B.Red), Hosting + "tap 835 540\nwait 1\ntap 45 1025\nwait 9\ndump\ntap 1720 66\nwait 10\nir 129\nwait 10\ndump\nquit\n",
                Pilot("Ben", CCColor3B.Red), Joining + "tap 200 540\nwait 1\n" + Ready + "dump\nwait 13\nir 129\nwait 10\ndump\nquit\n");

            // Only the host announces this, and only after the guest's READY from the Ready steps.
            Assert.Contains("tts: All players are ready", host);
            // The guest's first dump is taken just after READY, so the host's name must already be
            // in its lobby by then.
            Assert.Contains("\"Anna\"", Screens(guest)[0]);
            Assert.Contains("drone: led default", guest); // the host gave the guest a colour of its own
            foreach (var results in new[] { Texts(host, "RaceTable"), Texts(guest, "RaceTable") })
            {
                // Either pilot may finish first. Texts joins the table's strings with '|', so each
                // row reads as name, time and FINISHED.
                Assert.Matches(@"1\. (Anna|Ben)\|\d\d:\d\d:\d\d\|FINISHED\|2\. (Anna|Ben)\|\d\d:\d\d:\d\d\|FINISHED", results);
                // Both names are checked as well, because the alternation above would also match
                // the same name twice.
                Assert.Contains("Anna", results);
                Assert.Contains("Ben", results);
            }
        }

        [Fact]
        public void TwoPlayersBattleUntilIrHitsDestroyTheGuest()
        {
            // 26 hits 0.35 s apart take about 9 s (26 × 0.35 = 9.1).
            var hits = string.Concat(Enumerable.Repeat("ir 118\nwait 0.35\n", 26)); // heavy shots from the blue drone
            var (host, guest) = RunTwo(Pilot("Anna", CCColor3B.Blue), Hosting + "tap 1085 540\nwait 1\ntap 45 1025\nwait 9\ntap 1720 66\nwait 32\ndump\nquit\n",
                Pilot("Ben", CCColor3B.Green), Joining + "tap 200 540\nwait 1\n" + Ready + "wait 9\n" + hits + "wait 9\ndump\nquit\n");

            // Splitting on the phrase and subtracting one counts it, so the announcement must come
            // exactly once, not once per later hit.
            Assert.Equal(1, guest.Split("tts: Your drone was destroyed").Length - 1);
            Assert.DoesNotContain("tts: Your drone was destroyed", host);
            // Both sides must show the same final table, so the guest's destruction reached the
            // host.
            Assert.Contains("1. Anna|1|ALIVE|2. Ben|0|DESTROYED", Texts(host, "BattleTable"));
            Assert.Contains("1. Anna|1|ALIVE|2. Ben|0|DESTROYED", Texts(guest, "BattleTable"));
        }

        [Fact]
        public void CoPilotWhoLeavesIsDroppedAndOneWhoStaysSteersAndFiresTheHostsDrone()
        {
            // Team vs. Team, CREATE TEAM; the grid with the guest and after it left; roll and shooting to the guest, NEXT,
            // CREATE, RACE, close the tutorial, weapons on, START.
            var hostScript = "wait 5\ntap 1210 100\nwait 1\ntap 1085 540\nwait 1\ntap 960 640\nwait 6\ndump\nwait 4\ndump\nwait 4\n" +
                "tap 512 845\nwait 0.5\ntap 512 605\nwait 1\ntap 960 50\nwait 1\ntap 835 540\nwait 1\ntap 835 540\nwait 1\ntap 45 1025\nwait 0.5\ntap 595 370\nwait 0.5\ntap 1720 66\nwait 14\nquit\n";
            // JOIN TEAM, the host's team (between the list's redraws, once a second), back, the team again; in the race
            // tilt the phone and fire.
            var guestScript = "wait 5\ntap 1210 100\nwait 1\ntap 1085 540\nwait 1\ntap 960 440\nwait 3.5\ntap 150 540\nwait 5\ntap 45 1025\nwait 3.5\ntap 150 540\n" +
                "wait 17\ntilt 10 0\nwait 1\ndump\ntap 1900 570\nwait 3\nquit\n";
            var (host, guest) = RunTwo(Pilot("Anna", CCColor3B.Blue), hostScript, Pilot("Ben", CCColor3B.Green), guestScript);

            // The host's first dump, 6 s after CREATE TEAM, must list the guest. The second, 4 s
            // later and after the guest tapped back, must not.
            Assert.Contains("\"Ben\"", Screens(host)[0]);
            Assert.DoesNotContain("\"Ben\"", Screens(host)[1]);
            Assert.Contains("[SHARED CONTROL/radar_roll.png]", guest);
            // The guest's tilt ends up on the host's drone, so these appear in the host's output
            // and not the guest's.
            Assert.Contains("drone: rc roll 155", host);
            Assert.Contains("drone: ir send", host);
        }

        [Fact]
        public void MessagesCarryPlayersSetupAndStatusAndIgnoreOthers()
        {
            // ToDataMessage takes no address, so the PlayerIPAddress in the result is the one
            // passed with the message.
            var ben = PlayerInfo.DataMessageToPlayerInfo(new PlayerInfo("Ben", CCColor3B.Blue, true).ToDataMessage(), Guest);
            Assert.Equal(("Ben", CCColor3B.Blue, true, Guest), (ben.Name, ben.Color, ben.Ready, ben.PlayerIPAddress));
            // A message that is not a player's gives null rather than throwing.
            Assert.Null(PlayerInfo.DataMessageToPlayerInfo("aoh", Guest));

            // The player messages follow the prefix back to back, with no extra separator; every
            // player gets the sender's address.
            var players = PlayerInfo.DataMessageToPlayersInfo("PlayersInfo$" + new PlayerInfo("Anna", CCColor3B.Red, false).ToDataMessage() + new PlayerInfo("Ben", CCColor3B.Blue, true).ToDataMessage(), Host);
            Assert.Equal(new[] { "Anna", "Ben" }, players.ConvertAll(p => p.Name));
            Assert.Equal(new[] { false, true }, players.ConvertAll(p => p.Ready));
            Assert.All(players, p => Assert.Equal(Host, p.PlayerIPAddress));

            var setup = RaceGameInfo.DataMessageToRaceGameInfo(new RaceGameInfo("ANNA'S GAME", 3, new List<CCColor3B> { CCColor3B.Red, CCColor3B.Green }, true, false).ToDataMessage());
            Assert.Equal(("ANNA'S GAME", 3, true, false), (setup.Name, setup.LapCount, setup.DeathRace, setup.Mortality));
            Assert.Equal(new[] { CCColor3B.Red, CCColor3B.Green }, setup.RaceTrackOrder);

            var race = RacePlayerStatus.DataMessageToRacePlayersStatus(RacePlayerStatus.RacePlayerStatusListToDataMessage(new List<RacePlayerStatus>
                { new RacePlayerStatus("Anna", 12345, false, true, CCColor3B.Red), new RacePlayerStatus("Ben", 0, true, true, CCColor3B.Blue) }));
            Assert.Equal((12345L, false), (race[0].Time, race[0].Racing));
            Assert.Equal(("Ben", CCColor3B.Blue), (race[1].Name, race[1].Color));

            // Entries are '#'-separated. The malformed entry is dropped and the good one kept,
            // hence Assert.Single.
            var battle = BattlePlayerStatus.DataMessageToRacePlayersStatus("BattlePlayersStatus#" + new BattlePlayerStatus("Ben", false, CCColor3B.Blue, CCColor3B.Red, 0).ToDataMessage() + "#BattlePlayerStatus$Bad$yes#");
            Assert.Equal(("Ben", false, CCColor3B.Red, 0), (battle[0].Name, battle[0].Alive, battle[0].KilledBy, battle[0].CurrentLives));
            Assert.Single(battle);
            // Non-numeric fields make the whole setup null rather than partly filled.
            Assert.Null(BattleGameInfo.DataMessageToBattleGameInfo("BattleGameSetup$Anna's game$many$Kick$Rotate"));
        }

        [Fact]
        public void SilentGamesPlayersAndCoPilotAxesAreDroppedButTheHostStays()
        {
            using var games = new SCAvailableServer();
            // Refreshing the same host keeps one entry and takes the latest player count.
            games.AddOrRefresh("Anna", Host, 1);
            games.AddOrRefresh("Anna", Host, 2);
            Assert.Equal(2, Assert.Single(games.ServerItemList).PlayerCount);
            var button = new JoinGameButton("race", new AvailableGameInfo(Host, "Anna's game", GameType.Race));
            // CanBeRemoved = false marks the player's own row, which must never time out.
            var own = new PlayerTableItem("Anna", CCColor3B.Red, true) { CanBeRemoved = false };
            var guest = new PlayerTableItem("Ben", CCColor3B.Blue, true);
            own.ResetTimeout();
            guest.ResetTimeout();
            using var values = new SCValues();
            int shots = 0;
            values.ActionA = () => shots++;
            values.Roll = 200;
            // Setting the flag runs ActionA at once and reads back false, as the assert shows.
            values.ActionAInvoked = true;
            Assert.Equal((200, 1, false), (values.Roll, shots, values.ActionAInvoked));

            // Real time, longer than every timeout checked below; this test takes at least 5 s.
            Thread.Sleep(5000);
            // With no new input, Roll falls back to 127.
            Assert.Equal(127, values.Roll);
            Assert.Empty(games.ServerItemList);
            Assert.True(button.ConnectionTimeout);
            Assert.True(guest.ConnectionTimeout);
            Assert.False(own.ConnectionTimeout);
        }

        static Player Pilot(string name, CCColor3B color)
        {
            // WasLast opens this player on start and PrivacyAccepted skips the policy screen, so
            // both instances begin at the intro.
            var player = new Player { Name = name, WasLast = true, PrivacyAccepted = true, ShareControlUnlocked = true, Drone = "DNB000123" };
            player.SetColor(color);
            return player;
        }

        // Starts two instances of the program at once, each in a home of its own with its player and its drone, the host
        // binding 127.0.0.2 and the guest 127.0.0.3, each broadcasting to the other; returns what each printed.
        static (string, string) RunTwo(Player host, string hostScript, Player guest, string guestScript)
        {
            string hostHome = HostRun.NewHome(), guestHome = HostRun.NewHome();
            HostRun.Save(hostHome, host);
            HostRun.Save(guestHome, guest);
            // LongRunning gives each run a thread of its own, so the two instances run together
            // instead of queuing for a pool thread. Result blocks until both end and rethrows a
            // failure as AggregateException.
            var hostRun = Task.Factory.StartNew(() => HostRun.Run(hostScript, hostHome, Settings(Host, Guest)), TaskCreationOptions.LongRunning);
            var guestRun = Task.Factory.StartNew(() => HostRun.Run(guestScript, guestHome, Settings(Guest, Host)), TaskCreationOptions.LongRunning);
            return (hostRun.Result, guestRun.Result);
        }

        static Dictionary<string, string> Settings(IPAddress bind, IPAddress peer)
        {
            return new Dictionary<string, string> { ["WELMEZO_BIND"] = bind.ToString(), ["WELMEZO_BROADCAST"] = peer.ToString() };
        }

        static string[] Screens(string output)
        {
            // Skip(1) drops the text printed before the first dump, so index 0 is the first dumped
            // scene.
            return output.Split("\nCCScene ").Skip(1).ToArray();
        }

        // The texts of the last dumped node of the type, in order, joined by '|'.
        static string Texts(string output, string type)
        {
            // LastIndexOf picks the latest dump of the type.
            int at = output.LastIndexOf(type + " (");
            Assert.True(at >= 0, type + " not shown:\n" + output);
            var node = output.Substring(at);
            // A dumped node ends where TopIndicatorLayer starts. Without it IndexOf gives -1 and
            // Substring throws.
            node = node.Substring(0, node.IndexOf("TopIndicatorLayer"));
            // With Multiline, $ matches at each line end. The greedy .* takes everything from a
            // line's first quote to its last.
            return string.Join("|", Regex.Matches(node, "\"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
        }
    }
}
