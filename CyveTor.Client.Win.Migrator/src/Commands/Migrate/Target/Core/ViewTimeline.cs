using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>
    /// A timeline as the client's views list it.
    /// </summary>
    public class ViewTimeline
    {
        /// <summary>
        /// Holds the new timeline key. GetTimelineKey reads it for timesheets and recent searches.
        /// </summary>
        public string TimelineID { get; set; }

        public string ID { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Data { get; set; }

        public Dictionary<string, object> CustomData { get; set; }

        public long Length { get; set; }

        public string Name { get; set; }

        public DateTime Start { get; set; }

        public string Type { get; set; }

        public string State { get; set; }

        public string LegacyKey { get; set; }
    }
}
