// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// Links a local TimelineId to a server timeline through ServerId and ServerTimelineId.
    /// </summary>
    public class SourceTimelineShare
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public int TimelineShareId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public int ServerId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public int TimelineId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string ServerTimelineId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string UpdateStateKey { get; set; }
    }
}
