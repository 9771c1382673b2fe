using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// A plugin timeline keeps its settings in CoreDocuments under the timeline's key, as JSON
        /// whose Plugin member names the plugin and SourceAddress its address; a plain timeline has
        /// no such row.
        /// </summary>
        private static SourceTimeline WithTextData(SqlCeConnection connection, SourceTimeline timeline)
        {
            timeline.TextData = connection.ExecuteScalar<string>("SELECT TextData FROM CoreDocuments WHERE [Key] = @Key", new KeyValuePair<string, object>("@Key", timeline.FolderKey));

            var textData = timeline.TextData == null ? null : JObject.Parse(timeline.TextData);
            TimelinePluginEnum plugin;
            timeline.Plugin = textData != null && Enum.TryParse(textData.Value<string>("Plugin"), out plugin) ? plugin : TimelinePluginEnum.None;
            timeline.SourceAddress = textData?.Value<string>("SourceAddress");
            return timeline;
        }

        /// <summary>
        /// The group of each of the timeline's activities, by activity id.
        /// </summary>
        public Dictionary<int, int> GetActivityGroupIds(int timelineId, CancellationToken cancellationToken)
        {
            using (DisposableFactory.Create(nameof(GetActivityGroupIds), null))
            using (var connection = OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                return connection.Query("SELECT ActivityId, ActivityGroupID FROM Activities WHERE TimelineID = @TimelineID AND ActivityGroupID IS NOT NULL", new KeyValuePair<string, object>("@TimelineID", timelineId))
                    .ToDictionary(row => Convert.ToInt32(row[0]), row => Convert.ToInt32(row[1]));
            }
        }
    }
}
