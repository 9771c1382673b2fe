using System.Collections.Generic;

// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
    /// <summary>
    /// Searches may be null when the stored JSON has no list, so enumerate only after a null check.
    /// </summary>
    public class SourceRecentSearches
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public IEnumerable<SourceRecentSearch> Searches { get; set; }
    }
}
