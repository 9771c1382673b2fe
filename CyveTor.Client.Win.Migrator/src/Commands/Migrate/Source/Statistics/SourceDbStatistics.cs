// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// One statistics row; StatisticsGroupId links it to SourceDbStatisticsGroup, and TimelineId is
    /// null when no timeline is tied to it.
    /// </summary>
    public class SourceDbStatistics
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int StatisticsId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Name { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int Color { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool IsVisible { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string StatisticsType { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int StatisticsGroupId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int? TimelineId { get; set; }
        public DateTime Timestamp { get; set; }

        public string Hash { get; set; }

        public int Id { get; set; }

        public string Tags { get; set; }

        public int GroupId { get; set; }

        public int Breakdown { get; set; }

        public bool ShowNull { get; set; }

        public int Order { get; set; }
    }
}
