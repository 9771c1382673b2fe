// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// A tag source instance; SerializedSettings holds its settings as a string, to be read
    /// separately, for example as SourceServerTagSourceSettings.
    /// </summary>
    public class SourceTagSourceInstanceDocument
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string ServiceProviderId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Name { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string[] StartingTags { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool IsApprovedTagSource { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string SerializedSettings { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int DocumentId { get; set; }
    }
}
