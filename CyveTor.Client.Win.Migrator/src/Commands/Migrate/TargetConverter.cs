using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using Newtonsoft.Json;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Timesheets;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// Turns the old database's records into the new database's documents; a missing record
    /// stays null.
    /// </summary>
    public static class TargetConverter
    {
        /// <summary>
        /// Provider ids are matched by exact string equality. Documents from any other provider
        /// pass through unchanged.
        /// </summary>
        private const string FreshBooksServiceProviderId = "FreshBooks";
        private const string ServerTagsServiceProviderId = "ServerTags";

        /// <summary>
        /// Each old statistics group with its statistics in their order, the groups in the order
        /// of their ids.
        /// </summary>
        public static StatisticsGroupDto[] Convert(IEnumerable<SourceDbStatisticsGroup> groups, IEnumerable<SourceDbStatistics> statistics)
        {
            // With a lookup, a group with no statistics gets an empty list. Statistics whose
            // GroupId matches no group are dropped.
            var statisticsByGroup = statistics.ToLookup(s => s.GroupId);
            // The index is the group's position after sorting by id, so ids 5, 2, 9 get 1, 0, 2.
            // Tags "work, home" give the keys "work" and "home", and null Tags give no keys.
            return groups.OrderBy(g => g.Id)
                .Select((group, index) => new StatisticsGroupDto(group.Description, 0, index, null, null,
                    statisticsByGroup[group.Id].OrderBy(s => s.Order).Select(s => StatisticsDto.CreateGroupStatisticsDto(
                        s.Id.ToString(), s.Name, 0, null, s.Breakdown.ToString(),
                        (s.Tags ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => new StatisticsGroupKeyDto(t.Trim(), s.Breakdown)).ToArray(),
                        null, null, true)).ToArray()))
                .ToArray();
        }

        /// <summary>
        /// Run this after LoadTimelinesAsync has filled the timeline map. Otherwise every timesheet
        /// keeps its old TimelineKey.
        /// </summary>
        public static Timesheet[] Convert(IEnumerable<SourceTimeSheet> timesheets, MigrationInfo migrationInfo)
        {
            return timesheets.Select(t => new Timesheet
            {
                Name = t.Name,
                NameTranslationKey = t.NameTranslationKey,
                ViewKey = t.ViewKey,
                Type = t.Type,
                TimelineKey = GetTimelineKey(migrationInfo, t.TimelineId) ?? t.TimelineKey,
                TagPath = t.TagPath,
                TagNames = t.TagNames,
                FilteredTagNames = t.FilteredTagNames,
                GroupByTags = t.GroupByTags,
                Filter = t.Filter,
                PredefinedRange = t.PredefinedRange,
                TimesheetCalculateTime = t.TimesheetCalculateTime,
                ShowMode = t.ShowMode,
                ShowDayWeekAndMonthSpan = t.ShowDayWeekAndMonthSpan,
                UseTimeFormat = t.UseTimeFormat,
                ComputedValues = t.ComputedValues,
                BrowserState = t.BrowserState,
                TimelineColorFilters = t.TimelineColorFilters,
                IsShared = t.IsShared,
                CreatedUtcTime = t.CreatedTimestamp
            }).ToArray();
        }

        public static LastActiveTagController Convert(SourceLastActiveTagController lastActiveTag)
        {
            return lastActiveTag == null ? null : new LastActiveTagController { Values = lastActiveTag.Values };
        }

        public static LastTimerDurations Convert(SourceLastTimerDurations lastTimerDurations)
        {
            return lastTimerDurations == null ? null : new LastTimerDurations { Values = lastTimerDurations.Values };
        }

        public static LastStopwatchTag Convert(SourceLastStopwatchTag lastStopwatchTag)
        {
            return lastStopwatchTag == null ? null : new LastStopwatchTag(lastStopwatchTag.Tags, lastStopwatchTag.Notes);
        }

        public static LastPomodoroTag Convert(SourceLastPomodoroTag lastPomodoroTag)
        {
            return lastPomodoroTag == null ? null : new LastPomodoroTag(lastPomodoroTag.Tags, lastPomodoroTag.Notes);
        }

        public static QuickBooksExportSettings Convert(SourceQuickBooksExportSettings settings)
        {
            return settings == null ? null : new QuickBooksExportSettings { Values = settings.Values };
        }

        /// <summary>
        /// Searches name their timeline by its new key.
        /// </summary>
        public static RecentSearches Convert(SourceRecentSearches recentSearches, MigrationInfo migrationInfo)
        {
            // Null Searches gives an empty array. A search whose timeline was not migrated gets a
            // null TimelineKey, with no fallback to an old key as timesheets have.
            return recentSearches == null ? null : new RecentSearches
            {
                Searches = (recentSearches.Searches ?? Enumerable.Empty<SourceRecentSearch>())
                    .Select(s => new RecentSearch { SearchText = s.SearchText, TimelineKey = GetTimelineKey(migrationInfo, s.TimelineId) })
                    .ToArray()
            };
        }

        /// <summary>
        /// The old tag source instances by their old ids, their settings migrated by their
        /// plugins; an instance its plugin does not take is left out.
        /// </summary>
        public static IEnumerable<Tuple<int, TagSourceInstanceDocument>> GetTagSourceInstances(SourceDatabaseReader reader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            // ToArray finishes reading every document before any helper runs, so the reads in
            // FreshBooksHelper do not overlap this one.
            foreach (var source in reader.GetTagSourceInstanceDocuments(cancellationToken).ToArray())
            {
                var document = source.ServiceProviderId == FreshBooksServiceProviderId ? FreshBooksHelper.MigrateDocument(source, reader, cancellationToken)
                    : source.ServiceProviderId == ServerTagsServiceProviderId ? ServerTagsHelper.MigrateDocument(source, migrationInfo)
                    : source;
                // A helper returns null for an instance it does not take.
                if (document == null)
                    continue;

                // The tuple keeps the old DocumentId so the caller can map old ids to new ones. A
                // null SettingsJson gives null Settings.
                yield return Tuple.Create((int)source.DocumentId, new TagSourceInstanceDocument
                {
                    ServiceProviderId = document.ServiceProviderId,
                    Name = document.Name,
                    StartingTags = document.StartingTags,
                    IsApprovedTagSource = document.IsApprovedTagSource,
                    Settings = document.SettingsJson == null ? null : JsonConvert.DeserializeObject<ExpandoObject>(document.SettingsJson)
                });
            }
        }

        /// <summary>
        /// The cached tag combinations of all cache rows of each migrated instance, as one list
        /// under the instance's new id.
        /// </summary>
        public static IEnumerable<TagCombinationListDto> GetTagCombinationLists(SourceDatabaseReader reader, Dictionary<int, int> tagIdMap, CancellationToken cancellationToken)
        {
            // All cache rows are read first, then grouped by their instance.
            foreach (var caches in reader.GetTagSourceInstanceCacheDocuments(cancellationToken).ToArray().GroupBy(c => c.TagSourceInstanceId))
            {
                int tagSourceInstanceId;
                // Instances that are not in tagIdMap were not migrated, and their caches are
                // skipped.
                if (!tagIdMap.TryGetValue((int)caches.Key, out tagSourceInstanceId))
                    continue;

                // Rows that have only CacheData are filled from its JSON in place before Tags is
                // read. Rows with neither contribute no combinations.
                foreach (var cache in caches.Where(c => c.Tags == null && c.CacheData != null))
                    JsonConvert.PopulateObject(cache.CacheData, cache);

                // CacheTimestamp is the latest timestamp among the instance's rows.
                yield return new TagCombinationListDto
                {
                    TagCombinationListId = tagSourceInstanceId,
                    CacheTimestamp = caches.Max(c => c.Timestamp),
                    TagCombinations = caches.SelectMany(c => c.Tags ?? new SourceTagSourceItem[0]).Select(t => new TagCombinationDto(t.Tags, t.Notes)).ToArray()
                };
            }
        }

        /// <summary>
        /// Returns null when the old timeline id has no view timeline in the map.
        /// </summary>
        private static string GetTimelineKey(MigrationInfo migrationInfo, int sourceTimelineId)
        {
            Target.Core.ViewTimeline viewTimeline;
            return migrationInfo.SourceTimelineIdToTargetTimelineMap.TryGetValue(sourceTimelineId, out viewTimeline) ? viewTimeline.TimelineID : null;
        }
    }
}
