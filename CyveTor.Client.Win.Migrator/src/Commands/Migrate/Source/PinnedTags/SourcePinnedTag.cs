namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    public class SourcePinnedTag
    {
        /// <summary>
        /// A single path string; null unless set.
        /// </summary>
        public string TagPath { get; set; }
    }
}
