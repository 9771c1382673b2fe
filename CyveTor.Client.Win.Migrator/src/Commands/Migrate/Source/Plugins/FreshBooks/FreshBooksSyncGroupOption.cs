namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    /// <summary>
    /// How time entries are grouped when synchronized; stored as a number.
    /// </summary>
    public enum FreshBooksSyncGroupOption
    {
    }
}
