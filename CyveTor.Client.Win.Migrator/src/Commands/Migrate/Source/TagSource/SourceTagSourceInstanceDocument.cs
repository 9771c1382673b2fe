// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// A tag source instance; SettingsJson holds its settings as a string, to be read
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
        public string SettingsJson { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public long DocumentId { get; set; }

        public long? SourceId { get; set; }

        public int InstanceVersion { get; set; }

        public SourceTagSourceInstanceDocument()
        {
        }

        public SourceTagSourceInstanceDocument(long documentId, long? sourceId, string serviceProviderId, int instanceVersion, string settingsJson)
        {
            DocumentId = documentId;
            SourceId = sourceId;
            ServiceProviderId = serviceProviderId;
            InstanceVersion = instanceVersion;
            SettingsJson = settingsJson;
        }
    }
}
