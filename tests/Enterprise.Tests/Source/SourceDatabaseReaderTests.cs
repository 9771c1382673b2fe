using System;
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Xunit;

namespace Enterprise.Tests.Source
{
    public class SourceDatabaseReaderTests : IClassFixture<SampleOldDatabase>
    {
        private static readonly DateTime Day = SampleOldDatabase.Day;
        private static readonly CancellationToken None = CancellationToken.None;
        private readonly SourceDatabaseReader _reader;

        public SourceDatabaseReaderTests(SampleOldDatabase sample)
        {
            _reader = new SourceDatabaseReader(sample.Database.Path, "it's");
        }

        [Fact]
        public void ReadsSettingsTagShortcutsPinnedTagsAndTimesheetsButNoUserViews()
        {
            var settings = _reader.GetDatabaseSettings(None);
            Assert.Equal(new { Id = "db-1", Name = "Office", Default = (bool?)true, Text = "F1=work", AreDefault = (bool?)false },
                new { Id = settings.DatabaseId, Name = settings.InstanceName, Default = settings.IsDefaultInstanceName, Text = settings.TagShortcuts, AreDefault = settings.TagShortcutsAreDefault });
            // The shortcut without Notes reads back with empty notes.
            Assert.Equal(new[] { "W:work:n1", "H:home:" }, settings.TagShortcutList.Select(s => $"{s.Key}:{string.Join(",", s.TagGroups)}:{s.Notes}"));

            var shortcuts = _reader.GetTagShortcuts(None).ToArray();
            // Deleted shortcut 3 is left out, and 2 comes before 1.
            Assert.Equal(new[] { 2, 1 }, shortcuts.Select(s => s.TagShortcutId));
            var s2 = shortcuts[0];
            Assert.Equal(
                new { Key = "ts-2", User = 2, Order = 4, Path = "path/2", Code = 70, Ctrl = true, Shift = true, Alt = false, Created = Day.AddDays(2), Deleted = (DateTime?)null, Sync = false, ServerType = 1, ServerId = 42, ServerKey = "sts-2", Shared = true, ServerUser = 52, UserName = "Bob", UserKey = "user-2", Type = 62, Text = "code-2" },
                new { Key = s2.TagShortcutKey, User = s2.UserId, Order = s2.TagShortcutOrder, Path = s2.TagPath, Code = s2.KeyboardShortcutKeyCode, Ctrl = s2.KeyboardShortcutCtrl, Shift = s2.KeyboardShortcutShift, Alt = s2.KeyboardShortcutAlt, Created = s2.CreatedTimestamp, Deleted = s2.DeletedTimestamp, Sync = s2.IsSynchronized, ServerType = s2.ServerType, ServerId = s2.ServerTagShortcutId, ServerKey = s2.ServerTagShortcutKey, Shared = s2.IsShared, ServerUser = s2.ServerUserId, UserName = s2.UserName, UserKey = s2.UserKey, Type = s2.Type, Text = s2.Code });
            // Stored times come back marked as UTC.
            Assert.Equal(DateTimeKind.Utc, s2.CreatedTimestamp.Kind);
            Assert.Equal(new[] { "Ann", "user-1", "code-1" }, new[] { shortcuts[1].UserName, shortcuts[1].UserKey, shortcuts[1].Code });

            Assert.Equal(new[] { "work/a", "home" }, _reader.GetPinnedTags(None).Select(t => t.TagPath));
            // The user-setting view v3 is left out, and v1 comes first although it was inserted
            // after v2.
            Assert.Equal(new[] { "v1", "v2" }, _reader.GetTimesheets(None).Select(t => t.ViewKey));
        }

        [Fact]
        public void ReadsTimelinesFoldersAndGroupsByIdAndByKey()
        {
            // Timeline 2 comes before timeline 1.
            Assert.Equal(new[] { "2:Documents:dir-2:1:0:tl-key-2", "1:Computer usage:dir-1:2:1:tl-key-1" },
                _reader.GetTimelines(None).Select(t => $"{t.TimelineId}:{t.Name}:{t.DataDirectory}:{t.TimelineType}:{t.TimelineImportanceType}:{t.FolderKey}"));

            var folders = _reader.GetFolders(1, None).ToArray();
            // Deleted folder 13 is left out, and 12 comes first because it starts a day earlier.
            Assert.Equal(new[] { 12, 11 }, folders.Select(f => f.FolderId));
            var f11 = folders[1];
            Assert.Equal(
                new { Key = "f-11", Name = "Folder 11", TimelineName = "Timeline A", TimelineKey = "tl-key-1", Group = 1011, From = Day.AddDays(2), To = Day.AddDays(3), Assume = true, Adjust = false, Threshold = 110, AdjustFrom = Day.AddMinutes(11), Pinned = true, PinnedUsed = Day.AddHours(11), Created = Day.AddDays(-11), Deleted = default(DateTime), Sync = true, ServerFolder = 511, ServerFolderKey = "sf-11", ServerTimeline = 611, ServerTimelineKey = "st-11", ServerGroup = 711, Shared = false, ServerType = 4 },
                new { Key = f11.FolderKey, f11.Name, TimelineName = f11.TimelineFolderName, TimelineKey = f11.TimelineFolderKey, Group = f11.GroupId, From = f11.DateFromUtc, To = f11.DateToUtc, Assume = f11.AssumeSuspendAfterInactivity, Adjust = f11.AdjustSuspendEnabled, Threshold = f11.AdjustSuspendThreshold, AdjustFrom = f11.AdjustSuspendFrom, Pinned = f11.IsPinned, PinnedUsed = f11.PinnedLastUsedUtc, Created = f11.CreatedTimestampUTC, Deleted = f11.DeletedTimestampUtc, Sync = f11.IsSynchronized, ServerFolder = f11.ServerFolderId, ServerFolderKey = f11.ServerFolderKey, ServerTimeline = f11.ServerTimelineId, ServerTimelineKey = f11.ServerTimelineKey, ServerGroup = f11.ServerGroupId, Shared = f11.IsShared, ServerType = f11.ServerType });
            // When reading by id, deleted 13 is dropped. The order is not asserted, hence the
            // sort.
            Assert.Equal(new[] { 11, 21 }, _reader.GetFolders(new[] { 21, 11, 13 }, None).Select(f => f.FolderId).OrderBy(i => i));
            // When reading by key, f-13 is dropped, and each folder carries its own timeline
            // folder's name.
            Assert.Equal(new[] { "f-12:Timeline A", "f-21:Timeline B" }, _reader.GetFolders(new[] { "f-21", "f-12", "f-13" }, None).Select(f => $"{f.FolderKey}:{f.TimelineFolderName}").OrderBy(k => k));

            var groups = _reader.GetGroups(new[] { "g-31", "g-30", "g-32" }, None).ToArray();
            // Deleted g-32 is dropped, and g-30 comes first regardless of the requested order.
            Assert.Equal(new[] { "g-30", "g-31" }, groups.Select(g => g.GroupKey));
            var g30 = groups[0];
            Assert.Equal(
                new { Id = 30, Name = "Group 30", From = Day, To = Day.AddDays(1), Parent = 1030, Color = "Z", Type = 0, Label = "B", Data = "xxxxx", ServerType = 1, Listed = (TimeSpan?)TimeSpan.FromMinutes(90), ListedCreated = Day.AddSeconds(30), Recalc = Day.AddSeconds(60), Sync = true, Shared = false, Created = (DateTime?)Day.AddDays(-30), Deleted = (DateTime?)null, ServerGroup = 730, Url = "http://xyz.com", ServerTimeline = 630, ServerTimelineKey = "st-30", ServerUser = 830, ServerUserKey = "su-30", TimelineKey = "tl-key-1", User = "Ann" },
                new { Id = g30.GroupId, g30.Name, From = g30.DateFromUtc, To = g30.DateToUtc, Parent = g30.ParentGroupId, Color = g30.PluginLabelBackColor, g30.Type, Label = g30.PluginLabel, Data = g30.PluginData, g30.ServerType, Listed = g30.GroupListedTime, ListedCreated = g30.GroupListedTimeCreated, Recalc = g30.GroupListedTimeNextRecalc, Sync = g30.IsSynchronized, Shared = g30.IsShared, Created = g30.CreatedTimestampUTC, Deleted = g30.DeletedTimestampUTC, ServerGroup = g30.ServerGroupId, Url = g30.ServerUrl, ServerTimeline = g30.ServerTimelineId, ServerTimelineKey = g30.ServerTimelineKey, ServerUser = g30.ServerUserId, ServerUserKey = g30.ServerUserKey, TimelineKey = g30.TimelineFolderKey, User = g30.UserName });

            // List 42 is left out, and lowercase activity reads back as Activity. The ids come
            // back as 6 then 7, and a list with no items gives an empty id list.
            Assert.Equal(new[] { "40:List 40:L40:ActivityGroup:6,7", "41:Empty list:L41:Activity:" },
                _reader.GetGroupLists(None).Select(g => $"{g.GroupListId}:{g.Name}:{g.ShortName}:{g.Classification}:{string.Join(",", g.GroupIds)}"));
        }

        [Fact]
        public void CountsAndReadsActivitiesOfATimeline()
        {
            // A timeline with no activities counts 0.
            Assert.Equal(2, _reader.CountActivities(1, None));
            Assert.Equal(0, _reader.CountActivities(5, None));
            // The activities come back by start time, 101 before 100, and their times are marked
            // UTC.
            Assert.Equal(new[] { $"101:{Day}-{Day.AddHours(1)}:1:tl-key-1:Utc", $"100:{Day.AddHours(2)}-{Day.AddHours(3)}:1:tl-key-1:Utc" },
                _reader.GetActivities(1, None).Select(a => $"{a.ActivityId}:{a.DateFromUtc}-{a.DateToUtc}:{a.TimelineId}:{a.TimelineKey}:{a.DateFromUtc.Kind}"));
            // An activity whose timeline has no row is still returned, without a key.
            Assert.Equal(new[] { "9:" }, _reader.GetActivities(9, None).Select(a => $"{a.TimelineId}:{a.TimelineKey}"));
        }
    }
}
