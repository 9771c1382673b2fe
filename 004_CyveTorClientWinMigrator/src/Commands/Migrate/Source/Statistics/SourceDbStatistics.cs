// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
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
    }
}
