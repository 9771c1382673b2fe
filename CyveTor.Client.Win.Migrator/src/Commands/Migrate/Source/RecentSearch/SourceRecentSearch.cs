// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
    /// <summary>
    /// One recent search text with the timeline it was run on.
    /// </summary>
    public class SourceRecentSearch
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string SearchText { get; set; }

        public int TimelineId { get; set; }
    }
}
