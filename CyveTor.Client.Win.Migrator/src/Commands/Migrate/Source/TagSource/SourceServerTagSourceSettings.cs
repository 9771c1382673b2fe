// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Settings of a server tag source; ServerId is expected to match a SourceServer entry.
    /// </summary>
    public class SourceServerTagSourceSettings
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int ServerId { get; set; }

        public string RemoteUniqueId { get; set; }
    }
}
