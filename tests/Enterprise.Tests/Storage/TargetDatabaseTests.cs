using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Mono.Data.Sqlite;
using Shared.Storage.DocumentDb;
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

		[Fact]
		public async Task AnUpdateAfterReopeningKeepsItsIdAndATagSourceNameIsTakenOncePerProvider()
		{
			var ct = CancellationToken.None;
			var group = await new StatisticsDatabase(_storage.DocumentDb).SaveAsync(new StatisticsGroupDto("Work", 1, 2, null, 3, new StatisticsDto[0]), ct);
			await new TagSourceInstanceDatabase(_storage.DocumentDb).SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Tags" }, ct);

			// The update runs against a reopened database, so the id must come from the stored
			// document and not from in-memory state.
			_storage.Reopen();
			var db = _storage.DocumentDb;
			var updated = await new StatisticsDatabase(db).SaveAsync(group.Update("Play", 1, 2, null, 3, group.Statistics), ct);
			Assert.Equal(group.StatisticsGroupId, updated.StatisticsGroupId);
			// Timestamps compare as ordinal strings, so the update's must sort after the
			// original's.
			Assert.True(string.CompareOrdinal(group.Timestamp, updated.Timestamp) < 0);
			Assert.Equal("Play", (await db.GetAsync<StatisticsGroupDto>(null, DocumentQuery.All, ct)).Single().Name);
			var instances = new TagSourceInstanceDatabase(db);
			// Same provider and same name a second time is rejected with a SqliteException. A new
			// name for that provider is accepted.
			await Assert.ThrowsAsync<SqliteException>(() => instances.SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Tags" }, ct));
			await instances.SaveAsync(new TagSourceInstanceDocument { ServiceProviderId = "server", Name = "Other" }, ct);
		}
	}
}
