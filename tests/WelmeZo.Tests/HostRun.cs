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

        public static string Run(string script, string home = null, Dictionary<string, string> settings = null, int timeoutSeconds = 180)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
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
