/*
 * Rewrites a server timeline's source address, given as "<serverId> <key>", so that it points at
 * the mapped target server. It refuses timelines whose key already exists in the current location.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using System;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline
{
    public static class ServerTimelineHelper
    {
        public static bool MigrateTargetValues(
            SourceTimeline sourceTimeline,
            out string timelineKey,
            out string sourceAddress,
            MigrationInfo migrationInfo
            )
        {
            sourceAddress = sourceTimeline.SourceAddress;
            var addressWords = sourceAddress.Split(' ');
            int serverId;
            string serverAddress;

            // On every early return before the key is parsed, the caller gets a null key and the
            // unchanged source address.
            timelineKey = null;

            // An address must split into exactly two words on single spaces. An empty word from a
            // doubled space still counts as a word.
            if (addressWords.Length != 2)
                return false;

            if (!int.TryParse(addressWords[0], out serverId))
                return false;

            // For example "7 abc" with 7 mapped to "hostB" gives the server id 7, and the address
            // becomes "hostB abc" further down.
            if (!migrationInfo.SourceServerIdToTargetServerIdMap.TryGetValue(serverId, out serverAddress))
                return false;

            var expectedKey = addressWords[1];

            // The key is assigned before the duplicate check, so a rejected duplicate still
            // reports its key.
            timelineKey = expectedKey;

            // a timeline with this key already exists in the current location
            if (migrationInfo.CurrentLocation.ViewTimelines.Any(x => x.LegacyKey == expectedKey))
                return false;

            sourceAddress = serverAddress + " " + timelineKey;

            return true;
        }
    }
}
