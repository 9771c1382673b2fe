/*
 * Holds the mapping state a migration builds up: source server ids to new target server ids,
 * source timeline ids to target view timelines, and an optional primary source server id. Callers
 * fill the exposed dictionaries directly and choose the primary with SetPrimaryServer.
 * GetRemoteUniqueId resolves the primary through the server map, so it returns null until both the
 * primary is set and its mapping exists.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrationInfo
    {
        private readonly Dictionary<int, string> _sourceServerIdToTargetServerIdMap;
        private readonly Dictionary<int, ViewTimeline> _sourceTimelineIdToTargetTimelineMap;
        /// <summary>
        /// Null means no primary server; it changes only through SetPrimaryServer.
        /// </summary>
        private int? _primarySourceServerId;

        public MigrationInfo()
        {
            _sourceTimelineIdToTargetTimelineMap = new Dictionary<int, ViewTimeline>();
            _sourceServerIdToTargetServerIdMap = new Dictionary<int, string>();
        }

        public Dictionary<int, string> SourceServerIdToTargetServerIdMap => _sourceServerIdToTargetServerIdMap;

        public int? PrimarySourceServerId
        {
            get => _primarySourceServerId;
            private set => _primarySourceServerId = value;
        }

        public Dictionary<int, ViewTimeline> SourceTimelineIdToTargetTimelineMap => _sourceTimelineIdToTargetTimelineMap;

        /// <summary>
        /// The view timelines migrated so far.
        /// </summary>
        public MigrationInfo CurrentLocation => this;

        /// <summary>
        /// A live view of the map's values, so later additions appear in it; changing the map while
        /// enumerating throws.
        /// </summary>
        public IEnumerable<ViewTimeline> ViewTimelines => _sourceTimelineIdToTargetTimelineMap.Values;

        /// <summary>
        /// The new id of the primary server, null without one.
        /// </summary>
        public string GetRemoteUniqueId()
        {
            string serverId;
            return _primarySourceServerId.HasValue && _sourceServerIdToTargetServerIdMap.TryGetValue(_primarySourceServerId.Value, out serverId) ? serverId : null;
        }

        public void SetPrimaryServer(int? primarySourceServerId)
        {
            PrimarySourceServerId = primarySourceServerId;
        }
    }
}
