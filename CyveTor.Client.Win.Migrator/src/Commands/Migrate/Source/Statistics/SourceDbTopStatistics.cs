// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// A top statistics row; TopCount limits the list size and FolderId is null when no folder
    /// applies.
    /// </summary>
    public class SourceDbTopStatistics
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int TopStatisticsId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int TopCount { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string TopType { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? FolderId { get; set; }
        public DateTime Timestamp { get; set; }

        public string Hash { get; set; }

        public int Timestamps { get; set; }

        public int GroupCount { get; set; }

        public SourceDbGroupStatisticsGroup Group { get; set; }

        public DateTime Date { get; set; }
    }
}
