using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Finkit.ManicTime.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace Enterprise.Tests.Storage
{
	public class TargetCoreDatabaseTests : IDisposable
	{
		readonly StorageFixture _storage = new StorageFixture();

		public void Dispose()
		{
			_storage.Dispose();
		}

		int[] ReadInts(string sql, params DbQueryParameter[] parameters)
		{
			return _storage.Database.Query(sql, parameters, r => r.GetInt32(0)).ToArray();
		}

		[Fact]
		public async Task ChangesGoToTheChangeLogsTablesAndSequencesOnlyRise()
		{
			var ct = CancellationToken.None;
			var timelines = new SqliteTimelineService(_storage.Provider, _storage.DocumentDb);
			await timelines.SaveTimelineAsync(Timeline.CreateMaster("t", "t", null, "env", 1, null, ChangeLogSchemas.Document, new ChangeLog("t-public", 0, null, null), null, new SystemEnvironment("d", "os"), null), ct);
			var core = new TargetCoreDatabase(_storage.DocumentDb, new SqlTimelineDatabase());
			// The same sequence is used as both ends of the committed range.
			var first = RandomSequence.CreateNew();
			using (var transaction = await _storage.Database.BeginTransactionAsync(ct))
			{
				var changeLog = await core.GetChangeLogAsync(transaction, "t-public", ct);
				await core.CreateContentRowAsync(transaction, "t-public", 5, new byte[] { 7 }, ct);
				// The change row reads back as 1, 5, 0 and SyncPending in its first four columns.
				await core.CreateChangeRowAsync(transaction, "t-public", 1, 5, ct);
				await core.UpdateChangeLogAsync(transaction, new SqlChangeLog(changeLog.Id, new ChangeLog("t-public", 1, new CommitedRange(first, first), null)), ct);
				await core.SetSequenceAsync(transaction, "raised", 10, ct);
				// Lower than the stored 10, so the value stays 10. The sequence only rises, and 12
				// ends up stored.
				await core.SetSequenceAsync(transaction, "raised", 7, ct);
				await core.SetSequenceAsync(transaction, "raised", 12, ct);
				// A zero on a name with no row creates no row.
				await core.SetSequenceAsync(transaction, "never", 0, ct);
				transaction.Commit();
			}

			var stored = (await timelines.GetTimelinesAsync(ct)).Single().PublicChangeLog;
			Assert.Equal(new ChangeLog("t-public", 1, new CommitedRange(first, first), null), stored);
			// Only the first four columns are compared, as integers.
			Assert.Equal(new[] { 1, 5, 0, (int)ChangeState.SyncPending }, _storage.Database.Query("SELECT * FROM " + SqlTimelineDatabase.GetChangeTableName("t-public"), null, r => Enumerable.Range(0, 4).Select(r.GetInt32).ToArray()).Single());
			Assert.Equal(new[] { 5 }, ReadInts("SELECT Id FROM " + SqlTimelineDatabase.GetContentTableName("t-public")));
			Assert.Equal(new[] { 12 }, ReadInts("SELECT LastSequence FROM Sequence WHERE Name = @name", DbQueryParameter.Create("@name", "raised")));
			Assert.Empty(ReadInts("SELECT LastSequence FROM Sequence WHERE Name = @name", DbQueryParameter.Create("@name", "never")));
		}
	}
}
