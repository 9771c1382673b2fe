namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// Kind of a saved date range; stored as a number.
    /// </summary>
    public enum SourceDateRangeType
    {
    }
}
