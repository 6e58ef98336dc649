/*
 * Checks what the program opens at start: the first-run layer on an empty home, the intro for a
 * saved player, and a link passed as a launch extra.
 */
using Xunit;

namespace WelmeZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewInstallOpensFirstLogAndASavedPlayerOpensIntro()
        {
            var home = HostRun.NewHome();
            var firstRun = HostRun.Run("dump\nquit\n", home);
            Assert.Contains("FirstLogLayer", firstRun);
            Assert.Contains("\"CREATE\"", firstRun);
            Assert.DoesNotContain("IntroLayer", firstRun);

            var player = new Player { Name = "Pilot7", WasLast = true };
            // Accepted, so the second run opens the intro rather than the privacy policy.
            player.PrivacyAccepted = true;
            HostRun.Save(home, player);
            var secondRun = HostRun.Run("dump\nquit\n", home);
            Assert.Contains("IntroLayer", secondRun);
            // Upper-cased, so the check holds whatever case the intro shows the name in.
            Assert.Contains("\"PILOT7\"", secondRun.ToUpperInvariant());
            Assert.DoesNotContain("FirstLogLayer", secondRun);
        }

        [Fact]
        public void ALaunchFromANotificationOpensItsLink()
        {
            // The extra url=… becomes a string in the launching intent's extras, and the program
            // is expected to open that link at start.
            var output = HostRun.Run("quit\n", extras: "url=https://example.org/news");
            Assert.Contains("open uri: https://example.org/news", output);
        }
    }
}
