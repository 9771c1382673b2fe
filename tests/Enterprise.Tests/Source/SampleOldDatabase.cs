using System;

namespace Enterprise.Tests.Source
{
    /// <summary>
    /// The old database with two or more rows in each table that the reader tests read, and rows that the queries leave out.
    /// </summary>
    public sealed class SampleOldDatabase : IDisposable
    {
        /// <summary>
        /// A fixed moment, so every expected value in the reader tests can be worked out from it.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2020, 3, 5, 8, 30, 0);

        public SampleOldDatabase()
        {
            var db = Database;
            // The second shortcut in the list has no Notes.
            db.Insert("DatabaseSettings", new { DatabaseSettingsJson = "{\"DatabaseId\":\"db-1\",\"InstanceName\":\"Office\",\"IsDefaultInstanceName\":true,\"TagShortcuts\":\"F1=work\",\"TagShortcutsAreDefault\":false,\"TagShortcutList\":[{\"TagGroups\":[\"work\"],\"Notes\":\"n1\",\"Key\":\"W\"},{\"TagGroups\":[\"home\"],\"Key\":\"H\"}]}" });
            db.Insert("Users", new { UserId = 1, Name = "Ann", UserKey = "user-1" });
            db.Insert("Users", new { UserId = 2, Name = "Bob", UserKey = "user-2" });
            // User 3 is deleted.
            db.Insert("Users", new { UserId = 3, Name = "Gone", UserKey = "user-3", DeletedTimestamp = Day });
            // Timeline 1 owns folder 10 and timeline 2 owns folder 20. Each row names its folder's
            // key.
            db.Insert("Timelines", new { TimelineId = 1, Name = "Computer usage", DataDirectory = "dir-1", TimelineType = 2, TimelineImportanceType = 1, FolderKey = "tl-key-1", FolderId = 10 });
            db.Insert("Timelines", new { TimelineId = 2, Name = "Documents", DataDirectory = "dir-2", TimelineType = 1, TimelineImportanceType = 0, FolderKey = "tl-key-2", FolderId = 20 });
            // Type 2 with no parent is a timeline folder. Type 3 under a timeline folder is a
            // folder, and type 2 under one is a group.
            Folder(10, "tf-10", "Timeline A", 2, null, null);
            Folder(20, "tf-20", "Timeline B", 2, null, null);
            // The day offsets put folder 12 a day before folder 11.
            Folder(11, "f-11", "Folder 11", 3, 10, null, dayOffset: 2);
            Folder(12, "f-12", "Folder 12", 3, 10, null, dayOffset: 1);
            // Deleted rows, here and below, are the ones the reader leaves out.
            Folder(13, "f-13", "Deleted folder", 3, 10, Day);
            Folder(21, "f-21", "Folder 21", 3, 20, null);
            // Owner 1 is Ann. The 90 minutes are stored as ticks.
            Folder(30, "g-30", "Group 30", 2, 10, null, owner: 1, listed: TimeSpan.FromMinutes(90));
            Folder(31, "g-31", "Group 31", 2, 20, null, owner: 2);
            Folder(32, "g-32", "Deleted group", 2, 10, Day);
            // The three lists differ in classification case and base classification. List 42, with
            // base 0, is not read as a group list.
            db.Insert("Groups", new { GroupId = 40, Name = "List 40", ShortName = "L40", GroupClassification = "ActivityGroup", BaseClassification = 1 });
            db.Insert("Groups", new { GroupId = 41, Name = "Empty list", ShortName = "L41", GroupClassification = "activity", BaseClassification = 1 });
            db.Insert("Groups", new { GroupId = 42, Name = "Tag", ShortName = "T", GroupClassification = "Activity", BaseClassification = 0 });
            // The items are inserted out of level order, level 2 before level 0.
            db.Insert("ActivityItems", new { ActivityGroupIdFk = 40, GroupId = 7, LevelFromTop = 2 });
            db.Insert("ActivityItems", new { ActivityGroupIdFk = 40, GroupId = 6, LevelFromTop = 0 });
            // Activity 101 starts earlier than 100 but is inserted after it. Activity 102 is on
            // timeline 9, which has no Timelines row.
            db.Insert("Activities", new { ActivityId = 100L, DateFrom = Day.AddHours(2), DateTo = Day.AddHours(3), TimelineID = 1 });
            db.Insert("Activities", new { ActivityId = 101L, DateFrom = Day, DateTo = Day.AddHours(1), TimelineID = 1 });
            db.Insert("Activities", new { ActivityId = 102L, DateFrom = Day, DateTo = Day.AddHours(1), TimelineID = 9 });
            // The sheets are inserted v2 before v1, and v3 is a user setting.
            TimeSheet("v2", 20, "Sheet B", 2, userSetting: false);
            TimeSheet("v1", 10, "Sheet A", 1, userSetting: false);
            TimeSheet("v3", 11, "Own view", 1, userSetting: true);
            TagShortcut(1, "ts-1", 1, 65, null);
            TagShortcut(2, "ts-2", 2, 70, null);
            TagShortcut(3, "ts-3", 1, 80, Day);
            db.Insert("PinnedTags", new { TagPaths = "{\"PinnedTags\":[{\"TagPath\":\"work/a\"},{\"TagPath\":\"home\"}]}" });
        }

        public OldDatabase Database { get; } = new OldDatabase();

        /// <summary>
        /// Most values are derived from the id. For id 11: ParentGroupId 1011, threshold 110,
        /// server ids 511, 611, 711 and 811. Adjust is on only for even ids and pinned only for odd
        /// ones.
        /// </summary>
        private void Folder(int id, string key, string name, int type, int? parent, DateTime? deleted, int dayOffset = 0, int? owner = null, TimeSpan? listed = null)
        {
            Database.Insert("Folders", new
            {
                FolderId = id, FolderKey = key, Name = name, DateFrom = Day.AddDays(dayOffset), DateTo = Day.AddDays(dayOffset + 1), Type = type,
                ParentFolderId = parent, ParentGroupId = id + 1000, AssumeSuspendAfterInactivity = true, AdjustSuspendEnabled = id % 2 == 0,
                AdjustSuspendThreshold = id * 10, AdjustSuspendFrom = Day.AddMinutes(id), IsPinned = id % 2 == 1, PinnedLastUsed = Day.AddHours(id),
                CreatedTimestamp = Day.AddDays(-id), DeletedTimestamp = deleted, IsSynchronized = true, ServerFolderId = id + 500,
                ServerFolderKey = "sf-" + id, ServerTimelineId = id + 600, ServerTimelineKey = "st-" + id, ServerGroupId = id + 700, IsShared = false,
                ServerType = 4, OwnerUserId = owner, ServerUserId = id + 800, ServerUserKey = "su-" + id, GroupListedDuration = listed?.Ticks,
                GroupListedDurationCreated = Day.AddSeconds(id), GroupListedDurationNextRecalc = Day.AddSeconds(2 * id)
            });
        }

        /// <summary>
        /// TimelineID is folderId / 10, so 20 gives 2 and 11 gives 1. A setting is synchronized
        /// only for user 1 and shared only for user 2.
        /// </summary>
        private void TimeSheet(string viewKey, int folderId, string name, int userId, bool userSetting)
        {
            Database.Insert("TimeSheetViews", new
            {
                ViewKey = viewKey, Type = folderId, TagPath = "tag/" + viewKey, TagNames = "names-" + viewKey, FilteredTagNames = "filtered-" + viewKey,
                PredefinedRange = 3, TimesheetCalculateTime = 4, ShowMode = 5, ShowDayWeekAndMonthSpan = true, CreatedTimestamp = Day.AddDays(folderId),
                TimelineID = folderId / 10, GroupByTags = "by-" + viewKey, ComputedValues = "cv-" + viewKey, BrowserState = "bs-" + viewKey,
                TimelineColorFilters = "cf-" + viewKey, FolderId = folderId
            });
            Database.Insert("TimelineUserSettings", new { FolderId = folderId, Name = name, UserId = userId, IsSynchronized = userId == 1, IsShared = userId == 2, IsUserSetting = userSetting });
        }

        /// <summary>
        /// For id 2: order 4, server id 42, server user 52, type 62, and Shift is pressed.
        /// </summary>
        private void TagShortcut(int id, string key, int userId, int keyCode, DateTime? deleted)
        {
            Database.Insert("TagShortcuts", new
            {
                TagShortcutId = id, TagShortcutKey = key, UserId = userId, TagShortcutOrder = id * 2, TagPath = "path/" + id, KeyboardShortcutKeyCode = keyCode,
                KeyboardShortcutCtrl = true, KeyboardShortcutShift = id == 2, KeyboardShortcutAlt = false, CreatedTimestamp = Day.AddDays(id),
                DeletedTimestamp = deleted, IsSynchronized = id == 1, ServerTagShortcutId = id + 40, ServerTagShortcutKey = "sts-" + id, IsShared = id == 2,
                ServerUserId = id + 50, Type = id + 60, Code = "code-" + id
            });
        }

        public void Dispose()
        {
            Database.Dispose();
        }
    }
}
