using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace WelmeZo.Tests
{
    // Starts the program as the README says (the host in stubs/Host, which plays Android's part) with a script of
    // commands on its standard input, in a home folder of its own, and returns what it printed.
    static class HostRun
    {
        public static string NewHome()
        {
            return Directory.CreateTempSubdirectory("welmezo-").FullName;
        }

        // Saves the players with the program's own Data.Write, into the given home folder.
        public static void Save(string home, params Player[] players)
        {
            lock (typeof(GlobalVariables))
            {
                var saved = Environment.GetEnvironmentVariable("HOME");
                Environment.SetEnvironmentVariable("HOME", home);
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                GlobalVariables.AppUsers = new List<Player>(players);
                Data.Write();
                Environment.SetEnvironmentVariable("HOME", saved);
            }
        }

        // A home with a saved pilot who finished the academy and flies the simulated drone (the host's DNB000123).
        public static string Pilot(Action<Player> setUp = null)
        {
            var player = new Player { Name = "Pilot", WasLast = true, PrivacyAccepted = true, Drone = "DNB000123" };
            player.PlayerLevels.Levels[player.PlayerLevels.Levels.Count - 1].SetScore(3);
            setUp?.Invoke(player);
            var home = NewHome();
            Save(home, player);
            return home;
        }

        // The players the program saved, read back with its own Data.Read.
        public static List<Player> Read(string home)
        {
            lock (typeof(GlobalVariables))
            {
                var saved = Environment.GetEnvironmentVariable("HOME");
                Environment.SetEnvironmentVariable("HOME", home);
                var players = Data.Read();
                Environment.SetEnvironmentVariable("HOME", saved);
                return players;
            }
        }

        // Taps the keys of the game's own keyboard (Keyboard.cs: rows of 184 px, centred, 70 px apart).
        public static string Type(string text)
        {
            var rows = new[] { "1234567890", "QWERTYUIOP", "ASDFGHJKL", "+ZXCVBNM-" };
            var taps = "";
            foreach (var c in text)
                for (int r = 0; r < rows.Length; r++)
                    if (rows[r].IndexOf(c) >= 0)
                        taps += $"tap {960 + (rows[r].IndexOf(c) - rows[r].Length / 2f) * 184} {220 - 70 * r}\n";
            return taps;
        }

        // The last screen the program dumped.
        public static string LastDump(string output) => output.Substring(output.LastIndexOf("CCScene"));

        public static string Run(string script, string home = null, Dictionary<string, string> settings = null, int timeoutSeconds = 180, string extras = "")
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " " + extras)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["HOME"] = home ?? NewHome();
            foreach (var setting in settings ?? new Dictionary<string, string>())
                start.Environment[setting.Key] = setting.Value;

            using var host = Process.Start(start);
            var output = host.StandardOutput.ReadToEndAsync();
            var errors = host.StandardError.ReadToEndAsync();
            host.StandardInput.Write(script.Replace("\r", ""));
            host.StandardInput.Close();
            if (!host.WaitForExit(timeoutSeconds * 1000))
            {
                host.Kill(true);
                Assert.Fail("the program did not end:\n" + output.Result);
            }
            Assert.True(host.ExitCode == 0, "the program failed:\n" + output.Result + errors.Result);
            return output.Result;
        }
    }
}
