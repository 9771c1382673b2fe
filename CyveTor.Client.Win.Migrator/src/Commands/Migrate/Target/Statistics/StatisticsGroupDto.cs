/*
 * Immutable statistics group holding its list of statistics plus store metadata: id, Timestamp and
 * UpdatedUtcTime. New groups come from the short constructor and carry id zero, which
 * StatisticsDatabase.SaveAsync treats as a create. Update and SetMetadata each return a new
 * instance instead of changing this one.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class StatisticsGroupDto
    {
        public int StatisticsGroupId { get; }

        public string Name { get; }

        public int DisplayOrder { get; }

        public int StatisticsGroupType { get; }

        public int? ChartType { get; }

        public int? GroupBy { get; }

        public string Timestamp { get; }

        public DateTime UpdatedUtcTime { get; }

        public IReadOnlyList<StatisticsDto> Statistics { get; }

        /// <summary>
        /// Used by Json.NET and by both copy methods to set every field, metadata included.
        /// </summary>
        [JsonConstructor]
        public StatisticsGroupDto(int statisticsGroupId, string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, string timestamp, DateTime updatedUtcTime, IReadOnlyList<StatisticsDto> statistics)
        {
            StatisticsGroupId = statisticsGroupId;
            Name = name;
            StatisticsGroupType = statisticsGroupType;
            DisplayOrder = displayOrder;
            ChartType = chartType;
            GroupBy = groupBy;
            Timestamp = timestamp;
            UpdatedUtcTime = updatedUtcTime;
            Statistics = statistics;
        }

        /// <summary>
        /// Leaves StatisticsGroupId at 0, Timestamp null and UpdatedUtcTime at DateTime.MinValue,
        /// marking the group as not yet stored.
        /// </summary>
        public StatisticsGroupDto (string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            Name = name;
            StatisticsGroupType = statisticsGroupType;
            DisplayOrder = displayOrder;
            ChartType = chartType;
            GroupBy = groupBy;
            Statistics = statistics;
        }

        /// <summary>
        /// Keeps the id and both metadata values, so a later save of a stored group goes to update
        /// rather than create.
        /// </summary>
        public StatisticsGroupDto Update(string name, int statisticsGroupType, int displayOrder, int? chartType, int? groupBy, IReadOnlyList<StatisticsDto> statistics)
        {
            return new StatisticsGroupDto(StatisticsGroupId, name, statisticsGroupType, displayOrder, chartType, groupBy, Timestamp, UpdatedUtcTime, statistics);
        }

        /// <summary>
        /// Replaces only the id and metadata; the store's metadata binding calls this to stamp a
        /// saved group.
        /// </summary>
        public StatisticsGroupDto SetMetadata(int statisticsGroupId, string timestamp, DateTime updatedUtcTime)
        {
            return new StatisticsGroupDto(statisticsGroupId, Name, StatisticsGroupType, DisplayOrder, ChartType, GroupBy, timestamp, updatedUtcTime, Statistics);
        }
    }
}
