using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.QuickBooksSettings
{
	public class QuickBooksSettingsDatabase
	{
		readonly DocumentDatabase _db;

		public QuickBooksSettingsDatabase(DocumentDatabase documentDatabase)
		{
			_db = documentDatabase;
		}

		/// <summary>
		/// Each call creates a new document through CreateAsync rather than updating an existing
		/// one.
		/// </summary>
		public Task<QuickBooksExportSettings> SaveAsync(QuickBooksExportSettings settings, CancellationToken cancellationToken)
		{
			return _db.CreateAsync(settings, cancellationToken);
		}
	}
}
