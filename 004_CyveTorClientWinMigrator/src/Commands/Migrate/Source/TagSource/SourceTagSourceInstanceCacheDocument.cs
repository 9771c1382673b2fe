// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
// ReSharper disable InconsistentNaming
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Cached tags of one tag source instance, linked by TagSourceInstanceId to
    /// SourceTagSourceInstanceDocument.DocumentId.
    /// </summary>
    public class SourceTagSourceInstanceCacheDocument
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceTagSourceItem[] Tags { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Timestamp { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int TagSourceInstanceId { get; set; }
    }
}
