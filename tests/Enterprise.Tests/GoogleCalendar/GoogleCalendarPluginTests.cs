using System;
using System.IO;
using Enterprise.Tests.Tracker;
using Xunit;

namespace Enterprise.Tests.GoogleCalendar
{
    /// <summary>
    /// The calendar plugin loaded once by the host, over the sample calendars, with a stored token for the key "demo".
    /// </summary>
    public class GoogleCalendarFixture
    {
        public GoogleCalendarFixture()
        {
            // Set before the plugin is loaded, as in the Exchange fixture, so its first read finds
            // the sample calendars.
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GoogleCalendarData");
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DATA", data);
            var configFolder = HostedPlugin.NewFolder();
            // The file name follows the Google APIs FileDataStore pattern, token type full name
            // then key. This lets the plugin find a stored token for the key "demo" under its
            // local folder.
            var tokenFolder = Directory.CreateDirectory(Path.Combine(configFolder, "local", "ClientPlugins.Timelines.GoogleCalendar")).FullName;
            File.Copy(Path.Combine(data, "token.json"), Path.Combine(tokenFolder, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-demo"));
            Plugin = new HostedPlugin("ClientPlugins.Timelines.GoogleCalendar.dll", configFolder);
        }

        public HostedPlugin Plugin { get; }
    }

    public class GoogleCalendarPluginTests : IClassFixture<GoogleCalendarFixture>
    {
        /// <summary>
        /// The selection is a JSON array of calendar ids. Calendars not named here are left out.
        /// </summary>
        private const string Selected = " ApplicationName=demo SelectedGoogleCalendars=[\"work@example.com\",\"home@example.com\"]";
        private readonly HostedPlugin _plugin;

        public GoogleCalendarPluginTests(GoogleCalendarFixture google)
        {
            _plugin = google.Plugin;
        }

        [Fact]
        public void RegisterShowsTheTimelineTypeLoaderFetcherAndWizard()
        {
            var output = _plugin.Run("register");

            Assert.Contains("timeline type ManicTime/GoogleCalendar: ManicTime.Plugin.GoogleCalendar.Name (multiple instances)\n", output);
            Assert.Contains("source type ManicTime/GoogleCalendar: ManicTime.Plugin.GoogleCalendar.Name\n", output);
            Assert.Contains("day-view loader ManicTime/GoogleCalendar: ClientPlugins.Timelines.GoogleCalendar.GoogleCalendarDayViewLoader\n", output);
            Assert.Contains("activity fetcher ManicTime/GoogleCalendar: ClientPlugins.Timelines.GoogleCalendar.GoogleCalendarActivityFetcher\n", output);
            Assert.Contains("wizard ManicTime/GoogleCalendar\n", output);
        }

        /// <summary>
        /// Only the two selected calendars appear, in selection order. Events running past the
        /// range stop at its end, and the exclusive end day's own events, such as Retro, are
        /// absent.
        /// </summary>
        [Fact]
        public void DayViewGivesOneGroupPerSelectedCalendarAndClipsToTheRange()
        {
            Assert.Equal(
                "Work\tStandup {Room 4}\t2026-03-02 09:00\t2026-03-02 09:30\n" +
                "Work\tPlanning\t2026-03-03 10:00\t2026-03-03 11:00\n" +
                "Home\tDentist {Main St}\t2026-03-02 00:00\t2026-03-02 00:30\n" +
                "Home\tTrip\t2026-03-02 00:00\t2026-03-04 00:00\n" +
                "Home\tDinner\t2026-03-03 23:00\t2026-03-04 00:00",
                _plugin.Run("dayview ManicTime/GoogleCalendar 2026-03-02 2026-03-04" + Selected));
        }

        /// <summary>
        /// Without SelectedGoogleCalendars every calendar is kept. A time in the bounds gives a
        /// sub-day range, so the 09:00 standup starts at 09:15.
        /// </summary>
        [Fact]
        public void NoSelectionKeepsEveryCalendar()
        {
            Assert.Equal(
                "Work\tStandup {Room 4}\t2026-03-02 09:15\t2026-03-02 09:30\n" +
                "Home\tTrip\t2026-03-02 09:15\t2026-03-02 12:00\n" +
                "Holidays\tHoliday\t2026-03-02 09:15\t2026-03-02 12:00",
                _plugin.Run("dayview ManicTime/GoogleCalendar 2026-03-02T09:15 2026-03-02T12:00 ApplicationName=demo"));
        }

        /// <summary>
        /// Unlike the day view, fetch includes the end day and lists days newest first. An event
        /// spanning midnight appears once per day it touches, as Trip and Dinner do.
        /// </summary>
        [Fact]
        public void FetchYieldsTheEventsDayByDayNewestFirst()
        {
            Assert.Equal(
                "Work\tRetro\t2026-03-04 10:00\t2026-03-04 11:00\n" +
                "Home\tDinner\t2026-03-04 00:00\t2026-03-04 01:00\n" +
                "Work\tPlanning\t2026-03-03 10:00\t2026-03-03 11:00\n" +
                "Work\tOffsite\t2026-03-03 00:00\t2026-03-04 00:00\n" +
                "Home\tTrip\t2026-03-03 00:00\t2026-03-04 00:00\n" +
                "Home\tDinner\t2026-03-03 23:00\t2026-03-04 00:00\n" +
                "Work\tStandup {Room 4}\t2026-03-02 09:00\t2026-03-02 09:30\n" +
                "Home\tDentist {Main St}\t2026-03-02 00:00\t2026-03-02 00:30\n" +
                "Home\tTrip\t2026-03-02 00:00\t2026-03-03 00:00",
                _plugin.Run("fetch ManicTime/GoogleCalendar 2026-03-02 2026-03-04" + Selected));
        }
    }
}
