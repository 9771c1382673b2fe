-- A few rows for trying the migrator on an old database made from schema.sql:
--   sqlite3 old.sdf < stubs/SqlServerCe/schema.sql && sqlite3 old.sdf < stubs/SqlServerCe/sample.sql
INSERT INTO DatabaseSettings VALUES ('{"DatabaseId":"db-1","InstanceName":"Office","TagShortcuts":"","TagShortcutList":[{"TagGroups":["work"],"Notes":"","Key":"W"}]}');
INSERT INTO Users (UserId, Name, UserKey) VALUES (1, 'Ann', 'user-1'), (2, 'Bob', 'user-2');
INSERT INTO Timelines (TimelineId, Name, DataDirectory, TimelineType, TimelineImportanceType, FolderKey, FolderId)
	VALUES (1, 'Computer usage', 'ComputerUsage', 1, 0, 'timeline-1', 10), (2, 'Documents', 'Documents', 2, 0, 'timeline-2', 20);
INSERT INTO Folders (FolderId, FolderKey, Name, DateFrom, DateTo, Type, ParentFolderId, OwnerUserId, CreatedTimestamp) VALUES
	(10, 'timeline-folder-1', 'Computer usage', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, NULL, 1, '2020-03-02 00:00:00'),
	(20, 'timeline-folder-2', 'Documents', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, NULL, 1, '2020-03-02 00:00:00'),
	(11, 'folder-11', 'Reports', '2020-03-05 00:00:00', '2020-03-06 00:00:00', 3, 10, 1, '2020-03-05 00:00:00'),
	(21, 'folder-21', 'Mail', '2020-03-05 00:00:00', '2020-03-06 00:00:00', 3, 20, 2, '2020-03-05 00:00:00');
INSERT INTO Activities (ActivityId, DateFrom, DateTo, TimelineID) VALUES
	(1, '2020-03-05 08:00:00', '2020-03-05 09:30:00', 1), (2, '2020-03-05 10:00:00', '2020-03-05 12:00:00', 1),
	(3, '2020-03-05 08:15:00', '2020-03-05 08:45:00', 2);
INSERT INTO Groups (GroupId, GroupKey) VALUES (1, 'statistics-1'), (2, 'statistics-2');
INSERT INTO TimeSheetViews (ViewKey, Type, PredefinedRange, ShowDayWeekAndMonthSpan, CreatedTimestamp, TimelineID, FolderId)
	VALUES ('view-1', 1, 0, 0, '2020-03-05 00:00:00', 1, 10), ('view-2', 1, 0, 0, '2020-03-05 00:00:00', 2, 20);
INSERT INTO TimelineUserSettings (FolderId, Name, UserId, IsSynchronized, IsShared, IsUserSetting)
	VALUES (10, 'Week', 1, 0, 0, 0), (20, 'Month', 2, 0, 0, 0);
INSERT INTO TagShortcuts (TagShortcutId, TagShortcutKey, UserId, TagShortcutOrder, TagPath, KeyboardShortcutKeyCode, CreatedTimestamp)
	VALUES (1, 'shortcut-1', 1, 1, 'work', 87, '2020-03-05 00:00:00'), (2, 'shortcut-2', 1, 2, 'home', 72, '2020-03-05 00:00:00');
INSERT INTO PinnedTags VALUES ('{"PinnedTags":[{"TagPath":"work"},{"TagPath":"home"}]}');
INSERT INTO UserSettings VALUES ('Stopwatch.16.8.0.0', '{"Tags":["work"],"Notes":"report"}'), ('Timer.16.8.0.0', '{"Durations":[5,25]}');
INSERT INTO Settings VALUES ('LastPomodoroTag', '{"Tags":["work"],"Notes":""}'), ('RecentSearches', '{"Searches":[{"SearchText":"report","TimelineId":1}]}');
INSERT INTO TagSourceInstanceDocuments VALUES (1, NULL, 'ServerTags', 1, '{"ServerId":1}'), (2, NULL, 'FreshBooks', 1, '{"EnableRounding":false}');
INSERT INTO Servers VALUES (1, 'https://server.example', 'ann', 'access', 'refresh', 'Office server'), (2, 'https://other.example', 'bob', 'a', 'r', 'Other');
INSERT INTO SeqID VALUES ('#7462', 3), ('Activities', 3);
