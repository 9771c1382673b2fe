using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.AppSettings
{
	/// <summary>
	/// The user's settings values as stored.
	/// </summary>
	public class SettingsDocument
	{
		public Dictionary<string, object> Values { get; set; }
	}

	public class SettingsDatabase
	{
		readonly DocumentDatabase _db;

		public SettingsDatabase(DocumentDatabase documentDatabase)
		{
			_db = documentDatabase;
			// Settings documents are stored in a table named "Settings".
			_db.Configure(DocumentConfiguration.Create<SettingsDocument>().HasName("Settings"));
		}

		public Task<SettingsDocument> SaveAsync(DynamicSettings settings, CancellationToken cancellationToken)
		{
			// Every save creates a new document, with the values copied into a new dictionary.
			return _db.CreateAsync(new SettingsDocument { Values = settings.Values.ToDictionary(kv => kv.Key, kv => kv.Value) }, cancellationToken);
		}
	}
}
