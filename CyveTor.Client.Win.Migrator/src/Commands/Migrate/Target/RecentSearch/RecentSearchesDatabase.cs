using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    /// <summary>
    /// Only stores recent searches in the document database.
    /// </summary>
    public class RecentSearchesDatabase
    {
        readonly DocumentDatabase _db;

        public RecentSearchesDatabase(DocumentDatabase documentDatabase)
        {
            _db = documentDatabase;
        }

        /// <summary>
        /// Returns the CreateAsync task as it is, and nothing is awaited here.
        /// </summary>
        public Task<RecentSearches> SaveAsync(RecentSearches recentSearches, CancellationToken cancellationToken)
        {
            return _db.CreateAsync(recentSearches, cancellationToken);
        }
    }
}
