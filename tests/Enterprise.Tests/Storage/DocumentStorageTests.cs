using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;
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

		[Fact]
		public async Task WritersOnPoolThreadsShareTheOpenTransaction()
		{
			var timesheets = new TimesheetDatabase(_storage.DocumentDb);
			// Disposed without Commit, so a save that joined this transaction from the pool thread
			// is rolled back and leaves no row.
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
			// Ids 1 to 4 show that the rolled-back save used up no id and that all four concurrent
			// saves were committed through the nested transactions.
			Assert.Equal(new[] { 1, 2, 3, 4 }, stored.Select(t => t.TimesheetId));
			Assert.All(stored, t => Assert.Equal("kept", t.Name));
		}
	}
}
