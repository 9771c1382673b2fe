namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport
{
    /// <summary>
    /// No members of its own; all content comes from JsonDocument.
    /// </summary>
    public class SourceQuickBooksExportSettings : JsonDocument
    {
    }
}
