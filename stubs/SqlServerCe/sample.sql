-- A few rows for trying the migrator on an old database made from schema.sql; folders 12 and 22 and groups 30 to 33
-- carry the key hashes of the document folders and computer usage groups that the migrator looks up:
--   sqlite3 old.sdf < stubs/SqlServerCe/schema.sql && sqlite3 old.sdf < stubs/SqlServerCe/sample.sql
INSERT INTO DatabaseSettings VALUES ('{"DatabaseId":"db-1","InstanceName":"Office","TagShortcuts":"","TagShortcutList":[{"TagGroups":["work"],"Notes":"","Key":"W"}]}');
INSERT INTO Users (UserId, Name, UserKey) VALUES (1, 'Ann', 'user-1'), (2, 'Bob', 'user-2');
INSERT INTO Timelines (TimelineId, Name, DataDirectory, TimelineType, TimelineImportanceType, FolderKey, FolderId)
	VALUES (1, 'Computer usage', 'ComputerUsage', 1, 0, 'timeline-1', 10), (2, 'Documents', 'Documents', 2, 0, 'timeline-2', 20);
INSERT INTO Folders (FolderId, FolderKey, Name, DateFrom, DateTo, Type, ParentFolderId, OwnerUserId, CreatedTimestamp) VALUES
	(10, 'timeline-folder-1', 'Computer usage', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, NULL, 1, '2020-03-02 00:00:00'),
	(20, 'timeline-folder-2', 'Documents', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, NULL, 1, '2020-03-02 00:00:00'),
	(11, 'folder-11', 'Reports', '2020-03-05 00:00:00', '2020-03-06 00:00:00', 3, 10, 1, '2020-03-05 00:00:00'),
	(21, 'folder-21', 'Mail', '2020-03-05 00:00:00', '2020-03-06 00:00:00', 3, 20, 2, '2020-03-05 00:00:00'),
	(12, '73BA414B51E2C27ACA687841A42BC4BB5C1460D1', 'Web sites', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 3, 20, 1, '2020-03-02 00:00:00'),
	(22, '119A09D8067879DD68741EA324D2AA31D56AF684', 'Files', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 3, 20, 1, '2020-03-02 00:00:00'),
	(30, '9C74A4D00DE11E4D1D9EFC908F68BDADB0987788', 'Active', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, 10, 1, '2020-03-02 00:00:00'),
	(31, '48610B6704BB225595C2596F4445D0CB72795E69', 'Away', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, 10, 1, '2020-03-02 00:00:00'),
	(32, '4DE722FBE631939189172B80F00129764A249E82', 'Session locked', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, 10, 1, '2020-03-02 00:00:00'),
	(33, '1577F99C1F7DE1D952CB8C7311C49AD3AD2C90B2', 'Power off', '2020-03-02 00:00:00', '2020-03-09 00:00:00', 2, 10, 1, '2020-03-02 00:00:00');
INSERT INTO Activities (ActivityId, DateFrom, DateTo, TimelineID) VALUES
	(1, '2020-03-05 08:00:00', '2020-03-05 09:30:00', 1), (2, '2020-03-05 10:00:00', '2020-03-05 12:00:00', 1),
	(3, '2020-03-05 08:15:00', '2020-03-05 08:45:00', 2);
INSERT INTO StatisticsGroups VALUES (1, 'Work', '', '2020-03-05 00:00:00'), (2, 'Home', '', '2020-03-05 00:00:00');
INSERT INTO Statistics (StatisticsId, Name, Tags, StatisticsGroupId, Breakdown, ShowNull, [Order])
	VALUES (1, 'Projects', 'work', 1, 1, 0, 1), (2, 'Chores', 'home', 2, 1, 0, 1);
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
