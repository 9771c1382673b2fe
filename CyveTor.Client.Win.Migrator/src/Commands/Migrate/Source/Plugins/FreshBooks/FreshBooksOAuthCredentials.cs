namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    /// <summary>
    /// No members of its own; all content comes from JsonDocument.
    /// </summary>
    public class FreshBooksOAuthCredentials : JsonDocument
    {
    }
}
