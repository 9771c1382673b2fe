/*
 * Immutable pair of a key and a report group type, listed in StatisticsDto.GroupKeys for group
 * statistics.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsGroupKeyDto
    {
        public string Key { get; }

        public int ReportGroupType { get; }

        public StatisticsGroupKeyDto(string key, int reportGroupType)
        {
            Key = key;
            ReportGroupType = reportGroupType;
        }
    }
}
