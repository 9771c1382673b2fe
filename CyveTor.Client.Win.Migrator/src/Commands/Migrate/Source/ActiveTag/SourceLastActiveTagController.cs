namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// No members of its own; all content comes from JsonDocument.
    /// </summary>
    public class SourceLastActiveTagController : JsonDocument
    {
    }
}
