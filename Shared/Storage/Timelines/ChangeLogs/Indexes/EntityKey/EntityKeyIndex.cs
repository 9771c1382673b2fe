using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
	/// <summary>
	/// The id of the entity that a key names in a change log.
	/// </summary>
	public class EntityKeyItem
	{
		public EntityKeyItem(string entityKey, int entityId)
		{
			EntityKey = entityKey;
			EntityId = entityId;
		}

		public string EntityKey { get; }
		public int EntityId { get; }
	}

	public interface IChangeLogEntityKeyIndexDatabase
	{
		/// <summary>
		/// A key already in the change log's index gets the new id.
		/// </summary>
		Task AddAsync(IDatabaseTransaction transaction, string changeLogKey, EntityKeyItem[] items, CancellationToken cancellationToken);
	}

	public class SqliteChangeLogEntityKeyIndexDatabase : IChangeLogEntityKeyIndexDatabase
	{
		public async Task AddAsync(IDatabaseTransaction transaction, string changeLogKey, EntityKeyItem[] items, CancellationToken cancellationToken)
		{
			foreach (var item in items)
			{
				await transaction.ExecuteQueryAsync("INSERT OR REPLACE INTO ChangeLogEntityKeys (ChangeLogKey, EntityKey, EntityId) VALUES (@changeLogKey, @entityKey, @entityId)", new[]
				{
					DbQueryParameter.Create("@changeLogKey", changeLogKey),
					DbQueryParameter.Create("@entityKey", item.EntityKey),
					DbQueryParameter.Create("@entityId", item.EntityId)
				}, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
