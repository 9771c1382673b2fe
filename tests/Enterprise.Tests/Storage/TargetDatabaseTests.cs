using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Finkit.ManicTime.Shared;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Storage.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Timesheets;
using Xunit;

namespace Enterprise.Tests.Storage
{
	public class TargetDatabaseTests : IDisposable
	{
		readonly StorageFixture _storage = new StorageFixture();

		public void Dispose()
		{
			_storage.Dispose();
		}

		static async Task<T> ReadSingleAsync<T>(SqlDocumentDatabase db)
		{
			return (await db.GetAsync<T>(null, DocumentQuery.All, CancellationToken.None)).Single();
		}

		static void AssertEqualJson(object expected, object actual)
		{
			Assert.Equal(JsonConvert.SerializeObject(expected), JsonConvert.SerializeObject(actual));
		}

		[Fact]
		public async Task TargetDatabasesReadBackEqualAfterReopeningAndFollowTheirConventions()
		{
			var ct = CancellationToken.None;
			var db = _storage.DocumentDb;
			var group = await new StatisticsDatabase(db).SaveAsync(new StatisticsGroupDto("Work", 1, 2, null, 3, new[]
			{
				StatisticsDto.CreateGroupStatisticsDto("k", "Apps", 5, "ComputerUsage", "Group", new[] { new StatisticsGroupKeyDto("g", 1) }, new[] { "f" }, "and", true),
				StatisticsDto.CreateTopStatisticsDto("Top", 6, "Document", "Top", 10, 1, "folder")
			}), ct);
			var activeTags = new LastActiveTagDatabase(db);
			var controller = new LastActiveTagController { Values = new Dictionary<string, JToken> { { "ActiveTag", "work" } } };
			var durations = new LastTimerDurations { Values = new Dictionary<string, JToken> { { "Durations", new JArray(5, 25) } } };
			await activeTags.SaveAsync(controller, ct);
			await activeTags.SaveAsync(new LastStopwatchTag(new[] { "a", "b" }, "stopwatch"), ct);
			await activeTags.SaveAsync(new LastPomodoroTag(new[] { "c" }, "pomodoro"), ct);
			await activeTags.SaveAsync(durations, ct);
			dynamic settings = new ExpandoObject();
			settings.ServerId = "server-1";
			var instance = await new TagSourceInstanceDatabase(db).SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Tags", StartingTags = new[] { "x" }, Settings = settings }, ct);
			var list = await new TagCombinationListDatabase(db).SaveAsync(new TagCombinationListDto { CacheTimestamp = "c", TagCombinations = new[] { new TagCombinationDto(new[] { "a" }, "n") } }, ct);
			var searches = await new RecentSearchesDatabase(db).SaveAsync(new RecentSearches { Searches = new[] { new RecentSearch { SearchText = "report", TimelineKey = "t1" } } }, ct);
			var timesheet = await new TimesheetDatabase(db).SaveAsync(new Timesheet { Name = "Week", ViewKey = "v1", TagNames = "a, b", ShowMode = 2, CreatedUtcTime = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc) }, ct);
			var userSettings = new DynamicSettings().With("S_PinnedTags", new[] { "a", "b" }).With("Theme", "dark");
			await new SettingsDatabase(db).SaveAsync(userSettings, ct);
			var quickBooks = new QuickBooksExportSettings { Values = new Dictionary<string, JToken> { { "FileName", "export.iif" }, { "Rounding", 15 } } };
			await new QuickBooksSettingsDatabase(db).SaveAsync(quickBooks, ct);

			Assert.Equal(1, group.StatisticsGroupId);
			Assert.Equal(1, instance.TagSourceInstanceId);
			Assert.Equal(DateTimeKind.Utc, instance.UpdatedUtcTime.Kind);
			Assert.Equal(1, list.TagCombinationListId);
			Assert.Equal(1, timesheet.TimesheetId);
			Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$", list.Timestamp);
			Assert.True(string.CompareOrdinal(group.Timestamp, instance.Timestamp) < 0);

			_storage.Reopen();
			db = _storage.DocumentDb;
			new StatisticsDatabase(db);
			var instances = new TagSourceInstanceDatabase(db);
			new TagCombinationListDatabase(db);
			new TimesheetDatabase(db);
			new SettingsDatabase(db);
			AssertEqualJson(group, await ReadSingleAsync<StatisticsGroupDto>(db));
			AssertEqualJson(controller, await ReadSingleAsync<LastActiveTagController>(db));
			AssertEqualJson(new LastStopwatchTag(new[] { "a", "b" }, "stopwatch"), await ReadSingleAsync<LastStopwatchTag>(db));
			AssertEqualJson(new LastPomodoroTag(new[] { "c" }, "pomodoro"), await ReadSingleAsync<LastPomodoroTag>(db));
			AssertEqualJson(durations, await ReadSingleAsync<LastTimerDurations>(db));
			AssertEqualJson(instance, await ReadSingleAsync<TagSourceInstanceDocument>(db));
			AssertEqualJson(list, await ReadSingleAsync<TagCombinationListDto>(db));
			AssertEqualJson(searches, await ReadSingleAsync<RecentSearches>(db));
			AssertEqualJson(timesheet, await ReadSingleAsync<Timesheet>(db));
			AssertEqualJson(userSettings.Values, (await ReadSingleAsync<SettingsDocument>(db)).Values);
			AssertEqualJson(quickBooks, await ReadSingleAsync<QuickBooksExportSettings>(db));

			var updated = await new StatisticsDatabase(db).SaveAsync(group.Update("Play", 1, 2, null, 3, group.Statistics), ct);
			Assert.Equal(1, updated.StatisticsGroupId);
			Assert.Equal("Play", (await ReadSingleAsync<StatisticsGroupDto>(db)).Name);
			await Assert.ThrowsAsync<SqliteException>(() => instances.SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Tags" }, ct));
			await instances.SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Other" }, ct);
		}
	}
}
