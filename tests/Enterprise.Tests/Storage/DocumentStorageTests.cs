using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Storage.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Timesheets;
using Xunit;

namespace Enterprise.Tests.Storage
{
	public class DocumentStorageTests : IDisposable
	{
		readonly StorageFixture _storage = new StorageFixture();

		public void Dispose()
		{
			_storage.Dispose();
		}

		internal static async Task<T> ReadSingleAsync<T>(SqlDocumentDatabase db)
		{
			return (await db.GetAsync<T>(null, DocumentQuery.All, CancellationToken.None)).Single();
		}

		internal static void AssertEqualJson(object expected, object actual)
		{
			Assert.Equal(JsonConvert.SerializeObject(expected), JsonConvert.SerializeObject(actual));
		}

		[Fact]
		public async Task SharedDatabasesReadBackEqualAfterReopening()
		{
			var timesheet = await new TimesheetDatabase(_storage.DocumentDb).SaveAsync(new Timesheet { Name = "Week", ViewKey = "v1", TagNames = "a, b", ShowMode = 2, CreatedUtcTime = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc) }, CancellationToken.None);
			var settings = new DynamicSettings().With("S_PinnedTags", new[] { "a", "b" }).With("Theme", "dark");
			await new SettingsDatabase(_storage.DocumentDb).SaveAsync(settings, CancellationToken.None);
			var quickBooks = new QuickBooksExportSettings { Values = new Dictionary<string, JToken> { { "FileName", "export.iif" }, { "Rounding", 15 } } };
			await new QuickBooksSettingsDatabase(_storage.DocumentDb).SaveAsync(quickBooks, CancellationToken.None);
			Assert.Equal(1, timesheet.TimesheetId);
			Assert.Equal("0000000001", timesheet.Timestamp);

			_storage.Reopen();
			var timesheets = new TimesheetDatabase(_storage.DocumentDb);
			var stored = await ReadSingleAsync<Timesheet>(_storage.DocumentDb);
			AssertEqualJson(timesheet, stored);
			new SettingsDatabase(_storage.DocumentDb);
			AssertEqualJson(settings.Values, (await ReadSingleAsync<SettingsDocument>(_storage.DocumentDb)).Values);
			AssertEqualJson(quickBooks, await ReadSingleAsync<QuickBooksExportSettings>(_storage.DocumentDb));

			stored.Name = "Month";
			var updated = await timesheets.SaveAsync(stored, CancellationToken.None);
			Assert.Equal(1, updated.TimesheetId);
			Assert.True(string.CompareOrdinal(updated.Timestamp, timesheet.Timestamp) > 0);
			Assert.Equal("Month", (await ReadSingleAsync<Timesheet>(_storage.DocumentDb)).Name);
			await Assert.ThrowsAsync<InvalidOperationException>(() => timesheets.SaveAsync(new Timesheet { TimesheetId = 7 }, CancellationToken.None));
		}

		[Fact]
		public async Task WritersOnPoolThreadsShareTheOpenTransaction()
		{
			var timesheets = new TimesheetDatabase(_storage.DocumentDb);
			using (await _storage.Database.BeginTransactionAsync(CancellationToken.None))
			{
				await Task.Run(() => timesheets.SaveAsync(new Timesheet { Name = "rolled back" }, CancellationToken.None));
			}

			using (var transaction = await _storage.Database.BeginTransactionAsync(CancellationToken.None))
			{
				using (var inner = await _storage.Database.BeginTransactionAsync(CancellationToken.None))
				{
					await Task.WhenAll(Enumerable.Range(0, 4).Select(i => Task.Run(() => timesheets.SaveAsync(new Timesheet { Name = "kept" }, CancellationToken.None))));
					inner.Commit();
				}
				transaction.Commit();
			}

			var stored = await _storage.DocumentDb.GetAsync<Timesheet>(null, DocumentQuery.All, CancellationToken.None);
			Assert.Equal(new[] { 1, 2, 3, 4 }, stored.Select(t => t.TimesheetId));
			Assert.All(stored, t => Assert.Equal("kept", t.Name));
		}
	}
}
