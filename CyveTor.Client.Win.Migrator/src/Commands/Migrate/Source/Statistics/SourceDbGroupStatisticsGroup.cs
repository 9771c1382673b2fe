// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// Links a group statistics row to a group or a folder; GroupId and FolderId are nullable, so
    /// either may be missing.
    /// </summary>
    public class SourceDbGroupStatisticsGroup
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int GroupStatisticsGroupId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int GroupStatisticsId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? GroupId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? FolderId { get; set; }
        public string GroupKey { get; set; }

        public int Id { get; set; }

        public string Description { get; set; }

        public string Query { get; set; }

        public DateTime Date { get; set; }
    }
}
