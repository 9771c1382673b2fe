using System;
using System.IO;
using Enterprise.Tests.Tracker;
using Finkit.ManicTime.Client.Exchange365WebService;
using Finkit.ManicTime.Common.Servers.Repositories;
using Xunit;

namespace Enterprise.Tests.ExchangeCalendar
{
    /// <summary>
    /// The calendar plugin loaded once by the host, over the sample mailbox of anna@example.com (password "secret").
    /// </summary>
    public class ExchangeCalendarFixture
    {
        public ExchangeCalendarFixture()
        {
            // Set before the host loads the plugin, so the service client sees the sample
            // mailboxes beside the test assembly from its first call.
            Environment.SetEnvironmentVariable(ExchangeServicePortTypeClient.MailboxFolderVariable, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExchangeMailboxes"));
            Plugin = new HostedPlugin("ClientPlugins.Timelines.ExchangeCalendar.dll", HostedPlugin.NewFolder());
        }

        public HostedPlugin Plugin { get; }

        /// <summary>
        /// The password is passed through PasswordEncryptor, so the plugin receives it encrypted
        /// rather than as plain text.
        /// </summary>
        public string Run(string command, string from, string to)
        {
            return Plugin.Run($"{command} CyveTor/ExchangeCalendar {from} {to} Username=anna@example.com Password={new PasswordEncryptor().EncryptPassword("secret")}");
        }
    }

    public class ExchangeCalendarPluginTests : IClassFixture<ExchangeCalendarFixture>
    {
        private readonly ExchangeCalendarFixture _exchange;

        public ExchangeCalendarPluginTests(ExchangeCalendarFixture exchange)
        {
            _exchange = exchange;
        }

        [Fact]
        public void RegisterShowsTheTypesLoaderFetcherAndWizard()
        {
            Assert.Equal(
                "timeline type CyveTor/ExchangeCalendar: CyveTor.Plugin.ExchangeCalendar.Name (multiple instances)\n" +
                "timeline factory CyveTor/ExchangeCalendar\n" +
                "entity factory CyveTor/ExchangeCalendar\n" +
                "day-view loader CyveTor/ExchangeCalendar: ClientPlugins.Timelines.ExchangeCalendar.ExchangeCalendarDayViewLoader\n" +
                "wizard CyveTor/ExchangeCalendar\n" +
                "source type CyveTor/ExchangeCalendar: CyveTor.Plugin.ExchangeCalendar.Name\n" +
                "activity fetcher CyveTor/ExchangeCalendar: ClientPlugins.Timelines.ExchangeCalendar.ExchangeCalendarActivityFetcher",
                _exchange.Plugin.Run("register"));
        }

        /// <summary>
        /// The range is one day. Timed items come out cut to that day, and the all-day item covers
        /// the whole day.
        /// </summary>
        [Fact]
        public void DayViewClipsTimedItemsAndFillsTheRangeWithAllDayOnes()
        {
            Assert.Equal(
                "anna@example.com\tNight shift\t2026-12-14 00:00\t2026-12-14 02:00\n" +
                "anna@example.com\tHoliday\t2026-12-14 00:00\t2026-12-15 00:00\n" +
                "anna@example.com\tStandup, Room 4\t2026-12-14 09:00\t2026-12-14 09:30",
                _exchange.Run("dayview", "2026-12-14", "2026-12-15"));
        }

        /// <summary>
        /// Days run from the last in the range back to the first, so the end day is included. The
        /// middle day has no items and adds no line.
        /// </summary>
        [Fact]
        public void FetchYieldsTheItemsDayByDayNewestFirst()
        {
            Assert.Equal(
                "anna@example.com\tReview\t2026-12-16 10:00\t2026-12-16 11:00\n" +
                "anna@example.com\tNight shift\t2026-12-14 00:00\t2026-12-14 02:00\n" +
                "anna@example.com\tHoliday\t2026-12-14 00:00\t2026-12-15 00:00\n" +
                "anna@example.com\tStandup, Room 4\t2026-12-14 09:00\t2026-12-14 09:30",
                _exchange.Run("fetch", "2026-12-14", "2026-12-16"));
        }
    }
}
