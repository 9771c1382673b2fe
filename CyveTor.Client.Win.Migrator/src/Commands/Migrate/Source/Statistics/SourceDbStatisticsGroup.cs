// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// A statistics group row; nullable GraphType and TimelineId stay null when unset, while
    /// non-nullable fields read as zero when absent.
    /// </summary>
    public class SourceDbStatisticsGroup
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int StatisticsGroupId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Name { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int DisplayOrder { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int StatisticsGroupType { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? GraphType { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int GroupBy { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int UpdatedTimestamp { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? TimelineId { get; set; }
        public int GroupId { get; set; }

        public string GroupKey { get; set; }

        public int Id { get; set; }

        public string Description { get; set; }

        public string Query { get; set; }

        public DateTime Date { get; set; }

        public DateTime UpdatedTime { get; set; }
    }
}
