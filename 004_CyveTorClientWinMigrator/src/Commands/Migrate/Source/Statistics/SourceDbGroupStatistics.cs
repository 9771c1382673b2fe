// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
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
    }
}
