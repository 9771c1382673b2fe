using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases
{
	public interface IDatabaseTransaction : IDisposable
	{
		void Commit();

		/// <summary>
		/// Returns the number of rows changed.
		/// </summary>
		Task<int> ExecuteQueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

		Task InsertOrUpdateAsync(string table, DbRow[] rows, CancellationToken cancellationToken);
	}
}
