using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class SourceReaderFactory
    {
        /// <summary>
        /// Every call returns a new reader, and nothing is shared between calls.
        /// </summary>
        public static SourceDatabaseReader Create(string inputPath, string password)
        {
            return new SourceDatabaseReader(inputPath, password);
        }
    }
}
