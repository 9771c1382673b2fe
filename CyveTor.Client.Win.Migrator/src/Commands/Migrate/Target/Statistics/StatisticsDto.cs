/*
 * Immutable description of one statistic in either of two shapes. A group statistic has a key,
 * group keys, folder keys, an operator and visibility. A top statistic has a count, a type and a
 * single folder key. Json.NET fills every property through the marked constructor.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class StatisticsDto
    {
        public string Key { get; }

        public string Name { get; }

        public int Color { get; }

        public string SchemaName { get; }

        public string StatisticsType { get; }

        public int? TopCount { get; }

        public int? TopType { get; }

        public IReadOnlyList<StatisticsGroupKeyDto> GroupKeys { get; }

        public IReadOnlyList<string> FolderKeys { get; }

        public string FolderKey { get; }

        public string Operator { get; }

        public bool? IsVisible { get; }

        /// <summary>
        /// Arrays are stored as given, without copying, so later changes to the caller's array show
        /// through GroupKeys and FolderKeys; null arrays stay null.
        /// </summary>
        [JsonConstructor]
        public StatisticsDto(string key, string name, int color, string schemaName, string statisticsType,
            int? topCount, int? topType, StatisticsGroupKeyDto[] groupKeys, string[] folderKeys, string folderKey, string @operator, bool? isVisible)
        {
            Key = key;
            Name = name;
            Color = color;
            SchemaName = schemaName;
            StatisticsType = statisticsType;
            TopCount = topCount;
            TopType = topType;
            GroupKeys = groupKeys;
            FolderKeys = folderKeys;
            FolderKey = folderKey;
            Operator = @operator;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Leaves TopCount, TopType and FolderKey null; isVisible is a plain bool here, so
        /// IsVisible is never null for this shape.
        /// </summary>
        public static StatisticsDto CreateGroupStatisticsDto(string key, string name, int color, string schemaName, string statisticsType, 
            StatisticsGroupKeyDto[] groupKeys, string[] folderKeys, string @operator, bool isVisible)
        {
            return new StatisticsDto(key, name, color, schemaName, statisticsType, null, null, groupKeys, folderKeys, null, @operator, isVisible);
        }

        /// <summary>
        /// Leaves Key, GroupKeys, FolderKeys, Operator and IsVisible null, so readers must check
        /// for null before iterating the key lists.
        /// </summary>
        public static StatisticsDto CreateTopStatisticsDto(string name, int color, string schemaName, string statisticsType, int topCount, int topType, string folderKey)
        {
            return new StatisticsDto(null, name, color, schemaName, statisticsType, topCount, topType, null, null, folderKey, null, null);
        }
    }
}
