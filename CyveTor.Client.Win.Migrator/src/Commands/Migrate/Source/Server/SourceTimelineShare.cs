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
        public long? ServerId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public int TimelineId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string ServerTimelineId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string UpdateStateKey { get; set; }

        public long Id { get; set; }

        public string Name { get; set; }

        public int CreationTimeUtc { get; set; }

        public int CreatedByUserId { get; set; }

        public int ProfileId { get; set; }

        public string ShareId { get; set; }

        public string UserId { get; set; }

        public SourceTimelineShare()
        {
        }

        public SourceTimelineShare(long id, string name, string serverTimelineId, long? serverId)
        {
            Id = id;
            Name = name;
            ServerTimelineId = serverTimelineId;
            ServerId = serverId;
        }
    }
}
