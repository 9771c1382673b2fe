namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    public class RecentSearches
    {
        public RecentSearch[] Searches { get; set; }
    }

    /// <summary>
    /// A search text with the key of the timeline it was run on.
    /// </summary>
    public class RecentSearch
    {
        public string SearchText { get; set; }

        public string TimelineKey { get; set; }
    }
}
