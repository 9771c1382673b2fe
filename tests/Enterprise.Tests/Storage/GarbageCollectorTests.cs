using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Enterprise.Tests.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.StartupServices;
using Finkit.ManicTime.Shared.SystemInformation;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Locking;
using Xunit;

namespace Enterprise.Tests.Storage
{
	public class GarbageCollectorTests : IDisposable
	{
		readonly StorageFixture _storage = new StorageFixture();
		readonly SqliteTimelineService _timelines;

		public GarbageCollectorTests()
		{
			_timelines = new SqliteTimelineService(_storage.Provider, _storage.DocumentDb);
		}

		public void Dispose()
		{
			_storage.Dispose();
		}

		/// <summary>
		/// Only the "-unused" undo log is marked unused, so a collection pass should drop it and
		/// leave "-kept".
		/// </summary>
		Task SaveAsync(string key)
		{
			return _timelines.SaveTimelineAsync(Timeline.CreateMaster(key, key, null, "env", 1, null, ChangeLogSchemas.Document, new ChangeLog(key + "-public", 0, null, null), null, new SystemEnvironment("d", "os"), null)
				.SetUndoChangeLogs(new[] { new ChangeLog(key + "-unused", 0, null, null), new ChangeLog(key + "-kept", 0, null, null) })
				.MarkUndoChangeLogAsUnused(key + "-unused"), CancellationToken.None);
		}

		bool HasUnusedLog(string key)
		{
			return _timelines.GetTimelinesAsync(CancellationToken.None).Result.Single(t => t.TimelineKey == key).UndoChangeLogs.Any(c => c.ChangeLogKey == key + "-unused");
		}

		/// <summary>
		/// Polls every 50 ms and fails the test once 20 seconds have passed without the condition
		/// holding.
		/// </summary>
		static void WaitUntil(Func<bool> condition)
		{
			var stopwatch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// Fails the first collection of old data, so one pass ends in an error.
		/// </summary>
		class FailingOnceTimelineService : ITimelineService
		{
			readonly SqliteTimelineService _inner;
			int _calls;

			public FailingOnceTimelineService(SqliteTimelineService inner)
			{
				_inner = inner;
			}

			public Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken) => _inner.GetTimelinesAsync(cancellationToken);
			public Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken) => _inner.SaveTimelineAsync(timeline, cancellationToken);
			public Task DeleteUnusedChangeLogsAsync(Timeline timeline, CancellationToken cancellationToken) => _inner.DeleteUnusedChangeLogsAsync(timeline, cancellationToken);

			public Task CollectGarbageAsync(TimeSpan minAge, TimeSpan maxDuration, int maxRows, CancellationToken cancellationToken)
			{
				// Only the first call throws. Interlocked keeps the count exact even if two calls
				// overlap.
				if (Interlocked.Increment(ref _calls) == 1)
					throw new InvalidOperationException("collection failed");
				return _inner.CollectGarbageAsync(minAge, maxDuration, maxRows, cancellationToken);
			}
		}

		/// <summary>
		/// The interval is in seconds and is written to the settings before the container is built.
		/// "0" turns collection off.
		/// </summary>
		IContainer Build(string intervalSeconds)
		{
			var settings = new GlobalAppSettings();
			using (var updater = settings.CreateUpdaterAsync(CancellationToken.None).Result)
			{
				updater.Set("timeline.database.garbageCollectorInterval", intervalSeconds);
				updater.SaveAsync(CancellationToken.None).Wait();
			}

			var builder = new ContainerBuilder();
			builder.RegisterInstance(settings);
			// The wrapper makes the first pass fail, so later passes must run after an error.
			builder.RegisterInstance<ITimelineService>(new FailingOnceTimelineService(_timelines));
			builder.RegisterType<TimelineLockService>().SingleInstance();
			builder.RegisterType<TimelineGarbageCollectorService>().SingleInstance();
			builder.RegisterStartupServices();
			return builder.Build();
		}

		[Fact]
		public void GcExampleDeletesTheUndoLogMarkedUnused()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
			try
			{
				// With an interval of 1, the example prints the timeline once before collection
				// and once after it.
				var output = TimelineStorageExample.Run("gc \"" + path + "\" --interval 1");
				Assert.Contains("before: timeline example, undo logs: example-undo-1 (unused), example-undo-2" + Environment.NewLine, output);
				Assert.Contains("after: timeline example, undo logs: example-undo-2" + Environment.NewLine, output);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public async Task PassesSkipLockedTimelinesOutliveFailuresAndStop()
		{
			await SaveAsync("a");
			await SaveAsync("b");
			using (var container = Build("1"))
			{
				var controller = container.Resolve<StartupServiceController>();
				// Taken before the controller starts, so the first pass finds "a" locked.
				var heldLock = await container.Resolve<TimelineLockService>().LockAndGetTimelineForUpdateAsync("a", TimeSpan.FromSeconds(1), CancellationToken.None);
				await controller.StartAsync(CancellationToken.None);

				// The first pass waits for "a", skips it, goes on to "b" and then fails.
				WaitUntil(() => !HasUnusedLog("b"));
				// Still holding the lock, so "a" keeps its unused log even though "b" was
				// collected.
				Assert.True(HasUnusedLog("a"));
				heldLock.Dispose();
				// After release, a later pass collects "a" even though the first pass ended in the
				// injected failure.
				WaitUntil(() => !HasUnusedLog("a"));

				await controller.ExitAsync(TimeSpan.FromSeconds(5), CancellationToken.None);
				// Saved after ExitAsync. Waiting 2 s, two 1-second intervals, shows that no pass
				// runs any more.
				await SaveAsync("c");
				await Task.Delay(2000);
				Assert.True(HasUnusedLog("c"));
			}
		}

		[Fact]
		public async Task ZeroIntervalTurnsCollectionOff()
		{
			await SaveAsync("a");
			using (var container = Build("0"))
			{
				var controller = container.Resolve<StartupServiceController>();
				await controller.StartAsync(CancellationToken.None);
				// 1.5 s is longer than a 1-second interval, yet with "0" no pass runs.
				await Task.Delay(1500);
				Assert.True(HasUnusedLog("a"));
				await controller.ExitAsync(TimeSpan.FromSeconds(5), CancellationToken.None);
			}
		}

		[Fact]
		public async Task DeletedChangeLogTablesAreEmptiedOnceOldEnoughWithinTheRowLimitThenDropped()
		{
			await SaveAsync("a");
			using (var transaction = await _storage.Database.BeginTransactionAsync(CancellationToken.None))
			{
				// Three content rows give the row limits below something to count.
				await transaction.InsertOrUpdateAsync(SqlTimelineDatabase.GetContentTableName("a-unused"), Enumerable.Range(1, 3).Select(i => DbRow.Create(i, new byte[] { 1 })).ToArray(), CancellationToken.None);
				transaction.Commit();
			}
			await _timelines.DeleteUnusedChangeLogsAsync((await _timelines.GetTimelinesAsync(CancellationToken.None))[0], CancellationToken.None);
			// In LIKE the underscore matches any one character, so the pattern also matches a
			// hyphen in that place.
			Func<string, int> tables = suffix => _storage.Database.Query("SELECT COUNT(*) FROM sqlite_master WHERE name LIKE @name", new[] { DbQueryParameter.Create("@name", "%" + suffix) }, r => r.GetInt32(0)).Single();
			Func<int> rows = () => _storage.Database.Query("SELECT COUNT(*) FROM " + SqlTimelineDatabase.GetContentTableName("a-unused"), null, r => r.GetInt32(0)).Single();

			// A minimum age of one hour is older than the just-deleted table, so all 3 rows stay.
			await _timelines.CollectGarbageAsync(TimeSpan.FromHours(1), TimeSpan.FromMinutes(1), 10, CancellationToken.None);
			Assert.Equal(3, rows());
			// maxRows 2 removes 2 of the 3 rows and leaves 1.
			await _timelines.CollectGarbageAsync(TimeSpan.Zero, TimeSpan.FromMinutes(1), 2, CancellationToken.None);
			Assert.Equal(1, rows());
			await _timelines.CollectGarbageAsync(TimeSpan.Zero, TimeSpan.FromMinutes(1), 10, CancellationToken.None);
			// The last pass empties the final row and drops the deleted tables. The in-use "-kept"
			// log keeps both of its tables.
			Assert.Equal(0, tables("a_unused"));
			Assert.Equal(2, tables("a_kept"));
		}
	}
}
