using System;
using System.IO;
using Finkit.ManicTime.Client.Exchange365WebService;
using Finkit.ManicTime.Common.Servers.Repositories;
using Xunit;

namespace Enterprise.Tests.ExchangeCalendar
{
    public class ExchangeCalendarFixture
    {
        public ExchangeCalendarFixture()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, "anna@example.com.json"), @"{ ""Password"": ""secret"", ""Items"": [
                { ""ItemId"": { ""Id"": ""1"" }, ""Subject"": ""Standup"", ""Location"": ""Room 4"", ""Start"": ""2026-12-14T09:00:00"", ""End"": ""2026-12-14T09:30:00"" },
                { ""ItemId"": { ""Id"": ""2"" }, ""Subject"": ""Night shift"", ""Start"": ""2026-12-13T22:00:00"", ""End"": ""2026-12-14T02:00:00"" },
                { ""ItemId"": { ""Id"": ""3"" }, ""Subject"": ""Holiday"", ""Start"": ""2026-12-14T00:00:00"", ""End"": ""2026-12-15T00:00:00"", ""IsAllDayEvent"": true },
                { ""ItemId"": { ""Id"": ""4"" }, ""Subject"": ""Review"", ""Start"": ""2026-12-16T10:00:00"", ""End"": ""2026-12-16T11:00:00"" } ] }");
            Environment.SetEnvironmentVariable(ExchangeServicePortTypeClient.MailboxFolderVariable, folder);
            Plugin = new LoadedPlugin("ClientPlugins.Timelines.ExchangeCalendar");
        }

        public LoadedPlugin Plugin { get; }

        public string[] Run(string command, string from, string to, string password)
        {
            return Plugin.Run($"{command} CyveTor/ExchangeCalendar {from} {to} Username=anna@example.com Password={new PasswordEncryptor().EncryptPassword(password)}");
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
            Assert.Equal(new[]
            {
                "timeline type CyveTor/ExchangeCalendar: CyveTor.Plugin.ExchangeCalendar.Name (multiple instances)",
                "timeline factory CyveTor/ExchangeCalendar",
                "entity factory CyveTor/ExchangeCalendar",
                "day-view loader CyveTor/ExchangeCalendar: ClientPlugins.Timelines.ExchangeCalendar.ExchangeCalendarDayViewLoader",
                "wizard CyveTor/ExchangeCalendar",
                "source type CyveTor/ExchangeCalendar: CyveTor.Plugin.ExchangeCalendar.Name",
                "activity fetcher CyveTor/ExchangeCalendar: ClientPlugins.Timelines.ExchangeCalendar.ExchangeCalendarActivityFetcher"
            }, _exchange.Plugin.Run("register"));
        }

        [Fact]
        public void DayViewClipsTimedItemsAndFillsTheRangeWithAllDayOnes()
        {
            Assert.Equal(new[]
            {
                "anna@example.com\tNight shift\t2026-12-14 00:00\t2026-12-14 02:00",
                "anna@example.com\tHoliday\t2026-12-14 00:00\t2026-12-15 00:00",
                "anna@example.com\tStandup, Room 4\t2026-12-14 09:00\t2026-12-14 09:30"
            }, _exchange.Run("dayview", "2026-12-14", "2026-12-15", "secret"));
        }

        [Fact]
        public void WrongPasswordIsThatTimelinesError()
        {
            var lines = _exchange.Run("dayview", "2026-12-14", "2026-12-15", "wrong");
            Assert.StartsWith("error: MessageSecurityException: The HTTP request is unauthorized", Assert.Single(lines));
        }

        [Fact]
        public void FetchYieldsTheItemsDayByDayNewestFirst()
        {
            Assert.Equal(new[]
            {
                "anna@example.com\tReview\t2026-12-16 10:00\t2026-12-16 11:00",
                "anna@example.com\tNight shift\t2026-12-14 00:00\t2026-12-14 02:00",
                "anna@example.com\tHoliday\t2026-12-14 00:00\t2026-12-15 00:00",
                "anna@example.com\tStandup, Room 4\t2026-12-14 09:00\t2026-12-14 09:30"
            }, _exchange.Run("fetch", "2026-12-14", "2026-12-16", "secret"));
        }
    }
}
