using System;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Enterprise.Tests.Source;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.Migrator
{
    /// <summary>
    /// An old database holding every kind of data the migrate command copies, migrated once.
    /// </summary>
    public sealed class FullMigration : IDisposable
    {
        /// <summary>
        /// Fixed base time that all folders, activities and expected values are built from.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2020, 3, 5, 8, 0, 0);

        /// <summary>
        /// Migrated once per fixture, and every test in the class reads this same result.
        /// </summary>
        public MigratorRun Run { get; } = new MigratorRun(Fill);

        private static void Fill(OldDatabase db)
        {
            // TagShortcutsAreDefault is false, so the shortcuts count as customised and reach the
            // settings. SparseMigration sets it true to check the opposite.
            db.Insert("DatabaseSettings", new { DatabaseSettingsJson = "{\"DatabaseId\":\"db-1\",\"TagShortcuts\":\"F1=work\",\"TagShortcutsAreDefault\":false,\"TagShortcutList\":[{\"TagGroups\":[\"work\"],\"Key\":\"W\"},{\"TagGroups\":[\"home\"],\"Key\":\"H\"}]}" });
            db.Insert("Timelines", new { TimelineId = 1, Name = "Computer usage", DataDirectory = "ComputerUsage", TimelineType = 1, FolderKey = "tl-1", FolderId = 10 });
            db.Insert("Timelines", new { TimelineId = 2, Name = "Calendar", DataDirectory = "Documents", TimelineType = 2, FolderKey = "tl-2", FolderId = 20 });
            // Has a folder but no activities, so its change log must come out empty.
            db.Insert("Timelines", new { TimelineId = 3, Name = "Empty", DataDirectory = "Other", TimelineType = 3, FolderKey = "tl-3", FolderId = 30 });
            // Has a key and a core document but no folder.
            db.Insert("Timelines", new { TimelineId = 4, Name = "Server", DataDirectory = "Documents", TimelineType = 2, FolderKey = "tl-4" });
            // Both rows lack FolderKey, and M3 requires each to get its own new key.
            db.Insert("Timelines", new { TimelineId = 5, Name = "No key", DataDirectory = "Documents", TimelineType = 2 });
            db.Insert("Timelines", new { TimelineId = 6, Name = "No key either", DataDirectory = "Documents", TimelineType = 2 });
            // The leading 2 is the old id of the second Servers row. M3 expects it replaced by
            // that server's new id, keeping " remote-key".
            db.Insert("CoreDocuments", new { Key = "tl-4", TextData = "{\"Plugin\":\"Server\",\"SourceAddress\":\"2 remote-key\"}" });
            db.Insert("CoreDocuments", new { Key = "tl-2", TextData = "{\"Plugin\":\"GoogleCalendar\",\"CalendarId\":\"cal-1\",\"CalendarName\":\"Work\",\"ViewTimelineKey\":\"view-2\"}" });
            Folder(db, 10, "tf-10", "Computer usage", 2, null);
            Folder(db, 20, "tf-20", "Calendar", 2, null);
            Folder(db, 30, "tf-30", "Empty", 2, null);
            // These two keys are hashed from known names, while Mail has a plain key. M3 expects
            // the three in this order, before the activity.
            Folder(db, 21, DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites), "Web sites", 3, 20);
            Folder(db, 22, DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files), "Files", 3, 20);
            Folder(db, 23, "folder-23", "Mail", 3, 20);
            // Group folders get ids 11 to 14, named Group 0 to Group 3 in that order.
            var groups = new[] { ComputerUsageKeys.Active, ComputerUsageKeys.Away, ComputerUsageKeys.SessionLocked, ComputerUsageKeys.PowerOff };
            for (var i = 0; i < groups.Length; i++)
                Folder(db, 11 + i, ComputerUsageKeys.GetKeyHashFromKey(groups[i]), "Group " + i, 2, 10);
            // Twenty activities, 10 minutes apart and 5 minutes long, alternating between groups
            // 11 and 12. For example i = 1 starts at Day + 10 min, ends at + 15 and maps to new
            // GroupId 2.
            for (var i = 0; i < 20; i++)
                db.Insert("Activities", new { ActivityId = 100L + i, DateFrom = Day.AddMinutes(10 * i), DateTo = Day.AddMinutes(10 * i + 5), TimelineID = 1, ActivityGroupID = 11 + i % 2 });
            // A calendar activity with no group.
            db.Insert("Activities", new { ActivityId = 200L, DateFrom = Day, DateTo = Day.AddHours(1), TimelineID = 2 });
            db.Insert("StatisticsGroups", new { StatisticsGroupId = 1, Description = "Work", Query = "q1", Date = Day });
            db.Insert("StatisticsGroups", new { StatisticsGroupId = 2, Description = "Home", Query = "q2", Date = Day });
            // Order is a reserved word in SQL, so this row set is written with it bracketed. In
            // group 1, Clients (Order 1) must come before Projects (Order 2).
            db.Execute("INSERT INTO Statistics (StatisticsId, Name, Tags, StatisticsGroupId, Breakdown, ShowNull, [Order]) VALUES (1, 'Projects', 'a,b', 1, 2, 1, 2), (2, 'Clients', 'c', 1, 1, 0, 1), (3, 'Chores', 'd', 2, 1, 0, 1)");
            foreach (var view in new[] { 1, 2 })
            {
                // Views 1 and 2 point at timelines 1 and 2 and folders 10 and 20. Only view 2 is
                // shared.
                db.Insert("TimeSheetViews", new { ViewKey = "view-" + view, Type = view, TagPath = "tags/" + view, PredefinedRange = 3, ShowMode = 5, ShowDayWeekAndMonthSpan = true, CreatedTimestamp = Day, TimelineID = view, FolderId = view * 10 });
                db.Insert("TimelineUserSettings", new { FolderId = view * 10, Name = "Sheet " + view, UserId = 1, IsSynchronized = false, IsShared = view == 2, IsUserSetting = false });
            }
            db.Insert("Users", new { UserId = 1, Name = "Ann", UserKey = "user-1" });
            // Both instances must get new positive ids. The cache rows below refer to the old ids
            // 7 and 8.
            db.Insert("TagSourceInstanceDocuments", new { Id = 7L, FactoryPluginName = "ServerTags", InstanceVersion = 1, InstanceData = "{\"ServerId\":1}" });
            db.Insert("TagSourceInstanceDocuments", new { Id = 8L, FactoryPluginName = "FreshBooks", InstanceVersion = 1, InstanceData = "{\"EnableRounding\":true}" });
            db.Insert("TagSourceInstanceCacheDocuments", new { TagSourceInstanceId = 7L, TagSetId = 1L, CacheData = "{\"Tags\":[{\"Tags\":[\"server\"],\"Notes\":\"n\"}]}" });
            // Instance 8 has two tag sets, merged in M2 into one list: books, invoice, payment.
            db.Insert("TagSourceInstanceCacheDocuments", new { TagSourceInstanceId = 8L, TagSetId = 2L, CacheData = "{\"Tags\":[{\"Tags\":[\"books\"]},{\"Tags\":[\"invoice\"]}]}" });
            db.Insert("TagSourceInstanceCacheDocuments", new { TagSourceInstanceId = 8L, TagSetId = 3L, CacheData = "{\"Tags\":[{\"Tags\":[\"payment\"]}]}" });
            // M2 expects this document's index to be its Date and ProjectId joined by an
            // underscore.
            db.Insert("FreshBooksDailyTimeEntryPerProjectDocuments", new { Id = 1L, Document = "{\"PluginOwnedTimeEntryIds\":[\"e1\"],\"Date\":\"2020-03-05\",\"ProjectId\":\"42\"}" });
            db.Insert("TagShortcuts", new { TagShortcutId = 1, TagShortcutKey = "ts-1", UserId = 1, TagPath = "work", KeyboardShortcutKeyCode = 87, CreatedTimestamp = Day });
            db.Insert("TagShortcuts", new { TagShortcutId = 2, TagShortcutKey = "ts-2", UserId = 1, TagPath = "home", KeyboardShortcutKeyCode = 72, CreatedTimestamp = Day });
            db.Insert("PinnedTags", new { TagPaths = "{\"PinnedTags\":[{\"TagPath\":\"work\"},{\"TagPath\":\"home\"}]}" });
            // No LastActiveTag row exists, so M6 expects nothing written for it.
            db.Insert("UserSettings", new { Key = "Stopwatch.16.8.0.0", UserSettingsJson = "{\"Tags\":[\"work\"],\"Notes\":\"report\"}" });
            db.Insert("UserSettings", new { Key = "Timer.16.8.0.0", UserSettingsJson = "{\"Durations\":[5,25]}" });
            db.Insert("Settings", new { Name = "LastPomodoroTag", Value = "{\"Tags\":[\"focus\"],\"Notes\":\"\"}" });
            db.Insert("Settings", new { Name = "RecentSearches", Value = "{\"Searches\":[{\"SearchText\":\"report\",\"TimelineId\":1},{\"SearchText\":\"mail\",\"TimelineId\":2}]}" });
            db.Insert("Settings", new { Name = "QuickBooksExportSettings", Value = "{\"CompanyFile\":\"books.qbw\"}" });
            // Both servers end up in the single merged settings record under separate keys (see
            // M9).
            db.Insert("Servers", new { Id = 1L, Url = "https://one.example", Username = "ann", AccessToken = "a1", RefreshToken = "r1", Name = "One" });
            db.Insert("Servers", new { Id = 2L, Url = "https://two.example", Username = "bob", AccessToken = "a2", RefreshToken = "r2", Name = "Two" });
            db.Insert("SeqID", new { SeqName = "#7462", SeqID = 42 });
        }

        /// <summary>
        /// Every folder spans from Day to the next day.
        /// </summary>
        public static void Folder(OldDatabase db, int id, string key, string name, int type, int? parent)
        {
            db.Insert("Folders", new { FolderId = id, FolderKey = key, Name = name, DateFrom = Day, DateTo = Day.AddDays(1), Type = type, ParentFolderId = parent, CreatedTimestamp = Day });
        }

        public void Dispose()
        {
            Run.Dispose();
        }
    }

    /// <summary>
    /// An old database with default tag shortcuts and nothing else.
    /// </summary>
    public sealed class SparseMigration : IDisposable
    {
        /// <summary>
        /// Holds only default shortcuts, so the settings get no TagShortcuts, and searches and
        /// QuickBooks settings write nothing.
        /// </summary>
        public MigratorRun Run { get; } = new MigratorRun(db => db.Insert("DatabaseSettings", new { DatabaseSettingsJson = "{\"TagShortcuts\":\"F1=work\",\"TagShortcutsAreDefault\":true}" }));

        public void Dispose()
        {
            Run.Dispose();
        }
    }

    public class MigratorJobTests : IClassFixture<FullMigration>, IClassFixture<SparseMigration>
    {
        private readonly MigratorRun _full;
        private readonly MigratorRun _sparse;

        public MigratorJobTests(FullMigration full, SparseMigration sparse)
        {
            _full = full.Run;
            _sparse = sparse.Run;
        }

        [Fact]
        public void M1_customised_tag_shortcuts_reach_the_settings_and_the_core_database_default_ones_do_not()
        {
            Assert.Equal(0, _full.ExitCode);
            Assert.Equal("F1=work", (string)_full.Settings["TagShortcuts"]);
            Assert.Equal(new[] { "W", "H" }, _full.Documents("TagShortcuts").Select(d => (string)d["Key"]));
            Assert.Equal(0, _sparse.ExitCode);
            Assert.Null(_sparse.Settings["TagShortcuts"]);
        }

        [Fact]
        public void M2_tag_sources_get_new_ids_and_the_combination_lists_refer_to_them()
        {
            var instances = _full.Documents("TagSourceInstanceDocument");
            Assert.Equal(new[] { "ServerTags", "FreshBooks" }, instances.Select(d => (string)d["ServiceProviderId"]));
            var newIds = instances.Select(d => (int)d["TagSourceInstanceId"]).ToArray();
            // New ids must be positive and not repeat.
            Assert.Equal(newIds.Length, newIds.Distinct().Count(id => id > 0));
            Assert.True((bool)instances[1]["Settings"]["EnableRounding"]);
            Assert.Equal("2020-03-05_42", (string)instances[1]["Settings"]["Documents"].Single()["Index"]);
            var lists = _full.Documents("TagCombinationListDto");
            // Lists take the new instance ids, in the same order as the instances.
            Assert.Equal(newIds, lists.Select(d => (int)d["TagCombinationListId"]));
            Assert.Equal(new[] { "books", "invoice", "payment" }, lists[1]["TagCombinations"].Select(c => (string)c["Tags"][0]));
        }

        [Fact]
        public void M3_timelines_get_their_changes_in_order_with_folders_groups_and_plugin_settings()
        {
            var timelines = _full.Rows("SELECT Json FROM [Timelines]").Select(r => JObject.Parse((string)r[0])).ToDictionary(t => (string)t["Name"]);
            // Timelines without a key or a folder are migrated too.
            Assert.Equal(new[] { "Calendar", "Computer usage", "Empty", "No key", "No key either", "Server" }, timelines.Keys.OrderBy(k => k));
            Assert.NotEqual((string)timelines["No key"]["TimelineKey"], (string)timelines["No key either"]["TimelineKey"]);
            var usage = Contents(timelines["Computer usage"]);
            // Group changes come first in the change log, then activities in start order.
            Assert.Equal(new[] { "Group 0", "Group 1", "Group 2", "Group 3" }, usage.Take(4).Select(c => (string)c["Name"]));
            var activities = usage.Skip(4).ToArray();
            Assert.Equal(20, activities.Length);
            Assert.Equal(Enumerable.Range(0, 20).Select(i => FullMigration.Day.AddMinutes(10 * i)), activities.Select(a => (DateTime)a["Start"]));
            Assert.Equal(FullMigration.Day.AddMinutes(5), (DateTime)activities[0]["End"]);
            Assert.Equal(new int?[] { 1, 2, 1 }, activities.Take(3).Select(a => (int?)a["GroupId"]));
            var calendar = Contents(timelines["Calendar"]);
            Assert.Equal(new[] { "Web sites", "Files", "Mail", null }, calendar.Select(c => (string)c["Name"]));
            Assert.Equal(FullMigration.Day, (DateTime)calendar.Last()["Start"]);
            Assert.Empty(Contents(timelines["Empty"]));
            var viewTimeline = _full.Documents("ViewTimeline").Single(v => (string)v["Name"] == "Calendar");
            Assert.Equal(new[] { "cal-1", "Work" }, viewTimeline["CustomData"].Values<JProperty>().Select(p => (string)p.Value));
            Assert.Equal((string)timelines["Calendar"]["TimelineKey"], (string)viewTimeline["TimelineID"]);
            var serverId = (string)_full.Documents("Settings").Single()["Values"]["#7652"].Single()["ServerId"];
            Assert.Equal(serverId + " remote-key", (string)_full.Documents("ViewTimeline").Single(v => (string)v["Name"] == "Server")["Data"]);
            Assert.Contains("[Info] 3" + Environment.NewLine, _full.Output);
        }

        private JObject[] Contents(JObject timeline)
        {
            // Per-timeline tables are named after the change log key with dashes turned into
            // underscores. Contents are UTF-8 JSON bytes, read in sequence order.
            var key = ((string)timeline["PublicChangeLogKey"]).Replace("-", "_");
            return _full.Rows($"SELECT c.Content FROM [Changes_{key}] s JOIN [Contents_{key}] c ON c.Id = s.ContentId ORDER BY s.Sequence")
                .Select(r => JObject.Parse(System.Text.Encoding.UTF8.GetString((byte[])r[0]))).ToArray();
        }

        [Fact]
        public void M4_timesheet_views_become_timesheets_with_their_fields()
        {
            var timesheets = _full.Documents("Timesheets");
            Assert.Equal(new[] { "Sheet 1", "Sheet 2" }, timesheets.Select(t => (string)t["Name"]).OrderBy(n => n));
            var second = timesheets.Single(t => (string)t["ViewKey"] == "view-2");
            Assert.Equal("tags/2", (string)second["TagPath"]);
            Assert.Equal(5, (int)second["ShowMode"]);
            Assert.True((bool)second["IsShared"]);
        }

        [Fact]
        public void M5_statistics_groups_are_saved_with_their_statistics()
        {
            var groups = _full.Documents("StatisticsGroups");
            Assert.Equal(new[] { "Work", "Home" }, groups.Select(g => (string)g["Name"]));
            // Statistics are sorted by their Order value, not by id. The Tags text "a,b" becomes
            // two group keys.
            Assert.Equal(new[] { "Clients", "Projects" }, groups[0]["Statistics"].Select(s => (string)s["Name"]));
            Assert.Equal(new[] { "a", "b" }, groups[0]["Statistics"][1]["GroupKeys"].Select(k => (string)k["Key"]));
            Assert.Equal("Chores", (string)groups[1]["Statistics"].Single()["Name"]);
            // IsVisible is true even for rows stored with ShowNull 0.
            Assert.All(groups.SelectMany(g => g["Statistics"]), s => Assert.True((bool)s["IsVisible"]));
        }

        [Fact]
        public void M6_last_tags_and_timer_durations_are_copied_and_a_missing_one_skipped()
        {
            Assert.Empty(_full.Documents("LastActiveTagController"));
            Assert.Equal("report", (string)_full.Documents("LastStopwatchTag").Single()["Notes"]);
            Assert.Equal(new[] { 5, 25 }, _full.Documents("LastTimerDurations").Single()["Durations"].Values<int>());
            Assert.Equal("focus", (string)_full.Documents("LastPomodoroTag").Single()["Tags"][0]);
        }

        [Fact]
        public void M7_recent_searches_are_copied_and_none_write_nothing()
        {
            var searches = _full.Documents("RecentSearches").Single()["Searches"];
            Assert.Equal(new[] { "report", "mail" }, searches.Select(s => (string)s["SearchText"]));
            Assert.Empty(_sparse.Documents("RecentSearches"));
        }

        [Fact]
        public void M8_quickbooks_settings_are_copied_and_none_write_nothing()
        {
            Assert.Equal("books.qbw", (string)_full.Documents("QuickBooksExportSettings").Single()["CompanyFile"]);
            Assert.Empty(_sparse.Documents("QuickBooksExportSettings"));
        }

        [Fact]
        public void M9_user_settings_are_merged_into_one_record()
        {
            var values = _full.Documents("Settings").Single()["Values"];
            // Compared sorted, so the order the shortcuts are written in does not matter. Pinned
            // tags keep their stored order.
            Assert.Equal(new[] { "ts-1", "ts-2" }, values["S_TagShortcuts"].Select(s => (string)s["TagShortcutKey"]).OrderBy(k => k));
            Assert.Equal(new[] { "work", "home" }, values["S_PinnedTags"].Select(p => (string)p["TagPath"]));
            Assert.Equal(42, (int)values["#7444"]);
            Assert.Equal("https://one.example", (string)values["#7677"]["Url"]);
            Assert.Equal("https://two.example", (string)values["#7652"].Single()["Url"]);
        }
    }
}
