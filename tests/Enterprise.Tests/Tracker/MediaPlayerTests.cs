using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests.Tracker
{
    public class MediaPlayerTests
    {
        [Fact]
        public void PlayerWindowsOfBothLayoutsGiveTheFileDocument()
        {
            var windows = HostedPlugin.NewFolder() + ".txt";
            File.WriteAllLines(windows, new[]
            {
                "11", "  Pane", "    Group", "      Edit = song.mp3",
                "12", "  Pane Player", "    Custom", "      Edit Title = old song.wma",
                "13", "  Pane", "    Group", "      Edit = 01:23",
                "14", "  Pane", "    Edit = loose.mp3",
                "16", "  Pane", "    Group", "      Edit"
            });
            // Set for the whole process before the plugin loads, so the plugin reads this window
            // listing.
            Environment.SetEnvironmentVariable("FAKE_WINDOWS", windows);
            using (var plugin = new HostedPlugin("Plugins.WMP.dll", HostedPlugin.NewFolder()))
            {
                const string none = "Plugins.WMP.WindowsMediaPlayerRetreiver: none\nPlugins.WMP.WindowsMediaPlayerLegacyRetreiver: none";

                Assert.Equal("service CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.IDocumentRetreiver: Plugins.WMP.WindowsMediaPlayerRetreiver\n" +
                    "service CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.IDocumentRetreiver: Plugins.WMP.WindowsMediaPlayerLegacyRetreiver", plugin.Run("register"));
                // With 20 only the first retriever answers, from entry 11. With 10 only the legacy
                // one answers, from entry 12.
                Assert.Equal("Plugins.WMP.WindowsMediaPlayerRetreiver: ApplicationName= LongName=song.mp3 Type=File Path=song.mp3\nPlugins.WMP.WindowsMediaPlayerLegacyRetreiver: none",
                    plugin.Run("document wmplayer.exe t 20 11"));
                Assert.Equal("Plugins.WMP.WindowsMediaPlayerRetreiver: none\nPlugins.WMP.WindowsMediaPlayerLegacyRetreiver: ApplicationName= LongName=old song.wma Type=File Path=old song.wma",
                    plugin.Run("document WMPlayer.exe t 10 12"));
                // "01:23" is not taken as a file name.
                Assert.Equal(none, plugin.Run("document wmplayer.exe t 20 13"));
                Assert.Equal(none, plugin.Run("document wmplayer.exe t 9.5 11"));
                Assert.Equal(none, plugin.Run("document wmplayer.exe t"));
                Assert.Equal(none, plugin.Run("document vlc.exe t 20 11"));
                // An Edit directly under Pane, without a Group, gives none. Entry 15 is not listed
                // at all, and entry 16's Edit has no value.
                Assert.Equal(none, plugin.Run("document wmplayer.exe t 20 14"));
                Assert.Equal(none, plugin.Run("document wmplayer.exe t 20 15"));
                Assert.Equal(none, plugin.Run("document wmplayer.exe t 20 16"));
            }
        }
    }
}
