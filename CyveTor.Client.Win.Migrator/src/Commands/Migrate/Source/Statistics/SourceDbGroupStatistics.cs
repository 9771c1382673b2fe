// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// A group statistics row; GroupStatisticsId links it to SourceDbGroupStatisticsGroup rows.
    /// </summary>
    public class SourceDbGroupStatistics
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int GroupStatisticsId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Operator { get; set; }
        public DateTime Timestamp { get; set; }

        public string Hash { get; set; }

        public int Timestamps { get; set; }

        public SourceDbGroupStatisticsGroup Group { get; set; }
    }
}
