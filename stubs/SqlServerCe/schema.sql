-- The old client's database as SQLite DDL: every table and column that the migrator's source reader queries,
-- declared with SQL Server Compact type names so that values come back with the types the reader reads.
-- Time spans (GroupListedDuration, LastDisplayedInterval) are stored as ticks.

CREATE TABLE DatabaseSettings (DatabaseSettingsJson NTEXT);

CREATE TABLE Timelines (
	TimelineId INT PRIMARY KEY, Name NVARCHAR(256), DataDirectory NVARCHAR(1000), TimelineType INT,
	TimelineImportanceType INT, FolderKey NVARCHAR(256), FolderId INT, LocalID INT);

CREATE TABLE Users (UserId INT PRIMARY KEY, Name NVARCHAR(256), UserKey NVARCHAR(256), DeletedTimestamp DATETIME);

CREATE TABLE Folders (
	FolderId INT PRIMARY KEY, FolderKey NVARCHAR(256), Name NVARCHAR(256), DateFrom DATETIME NOT NULL, DateTo DATETIME NOT NULL,
	Type INT, ParentFolderId INT, ParentGroupId INT, AssumeSuspendAfterInactivity BIT, AdjustSuspendEnabled BIT,
	AdjustSuspendThreshold INT, AdjustSuspendFrom DATETIME, IsPinned BIT, PinnedLastUsed DATETIME, CreatedTimestamp DATETIME,
	DeletedTimestamp DATETIME, IsSynchronized BIT, ServerFolderId INT, ServerFolderKey NVARCHAR(256), ServerTimelineId INT,
	ServerTimelineKey NVARCHAR(256), ServerGroupId INT, IsShared BIT, ServerType INT, OwnerUserId INT, ServerUserId INT,
	ServerUserKey NVARCHAR(256), GroupListedDuration BIGINT, GroupListedDurationCreated DATETIME,
	GroupListedDurationNextRecalc DATETIME);

CREATE TABLE GroupLists (
	GroupListId INT PRIMARY KEY, GroupListKey NVARCHAR(256), Name NVARCHAR(256), ShowInFolder BIT, LastDisplayedInterval BIGINT,
	ListedGroupIds NTEXT, CreatedTimestamp DATETIME, DeletedTimestamp DATETIME, IsSynchronized BIT, IsShared BIT,
	ServerGroupListId INT, ServerGroupListKey NVARCHAR(256), ServerUserId INT, LastDisplayedIntervalWithChildren BIT);

CREATE TABLE Activities (
	ActivityId BIGINT PRIMARY KEY, DateFrom DATETIME, DateTo DATETIME, TimelineID INT, ActivityGroupID INT, StartTime BIGINT,
	EndTime BIGINT, TimelineIdFk INT, OriginalTimelineID NVARCHAR(256), ImportBatchID BIGINT, DataHash BIGINT);

CREATE TABLE GroupStatistics (GroupStatisticsId INT PRIMARY KEY, Timestamp DATETIME, Hash NVARCHAR(256));
CREATE TABLE TopStatistics (TopStatisticsId INT PRIMARY KEY, Timestamp DATETIME, Hash NVARCHAR(256));
CREATE TABLE Statistics (
	StatisticsId INT PRIMARY KEY, Timestamp DATETIME, Hash NVARCHAR(256), Name NVARCHAR(256), Tags NTEXT, StatisticsGroupId INT,
	Breakdown INT, ShowNull BIT, [Order] INT);
CREATE TABLE StatisticsGroups (StatisticsGroupId INT PRIMARY KEY, Description NVARCHAR(256), Query NTEXT, Date DATETIME);
CREATE TABLE GroupStatisticsGroups (GroupStatisticsGroupId INT PRIMARY KEY, Description NVARCHAR(256), Query NTEXT, Date DATETIME);

CREATE TABLE Groups (
	GroupId INT PRIMARY KEY, GroupKey NVARCHAR(256), Name NVARCHAR(256), ShortName NVARCHAR(256),
	GroupClassification NVARCHAR(64), Color INT, GroupTimelineIdFk INT, BaseClassification INT);
CREATE TABLE ActivityItems (ActivityGroupIdFk INT, GroupId INT, LevelFromTop INT);

CREATE TABLE TimeSheetViews (
	ViewKey NVARCHAR(256), Type INT, TagPath NTEXT, TagNames NTEXT, FilteredTagNames NTEXT, PredefinedRange INT,
	TimesheetCalculateTime INT, ShowMode INT, ShowDayWeekAndMonthSpan BIT, CreatedTimestamp DATETIME, DeletedTimestamp DATETIME,
	TimelineID INT, GroupByTags NTEXT, ComputedValues NTEXT, BrowserState NTEXT, TimelineColorFilters NTEXT, FolderId INT);
CREATE TABLE TimelineUserSettings (
	FolderId INT, Name NVARCHAR(256), UserId INT, IsSynchronized BIT, IsShared BIT, DeletedTimestamp DATETIME, IsUserSetting BIT);

CREATE TABLE TagShortcuts (
	TagShortcutId INT PRIMARY KEY, TagShortcutKey NVARCHAR(256), UserId INT, TagShortcutOrder INT, TagPath NTEXT,
	KeyboardShortcutKeyCode INT, KeyboardShortcutCtrl BIT, KeyboardShortcutShift BIT, KeyboardShortcutAlt BIT,
	CreatedTimestamp DATETIME, DeletedTimestamp DATETIME, IsSynchronized BIT, ServerTagShortcutId INT,
	ServerTagShortcutKey NVARCHAR(256), IsShared BIT, ServerUserId INT, Type INT, Code NVARCHAR(256));
CREATE TABLE PinnedTags (TagPaths NTEXT);
CREATE TABLE UserSettings ([Key] NVARCHAR(256), UserSettingsJson NTEXT);
CREATE TABLE Settings (Name NVARCHAR(256), Value NTEXT);

CREATE TABLE TagSourceInstanceDocuments (
	Id BIGINT NOT NULL PRIMARY KEY, SourceId BIGINT, FactoryPluginName NVARCHAR(256), InstanceVersion INT NOT NULL, InstanceData NTEXT);
CREATE TABLE TagSourceInstanceCacheDocuments (
	TagSourceInstanceId BIGINT NOT NULL, TagSetId BIGINT NOT NULL, StartDate BIGINT, EndDate BIGINT, CacheData NTEXT, InstanceVersion INT);
CREATE TABLE Servers (
	Id BIGINT NOT NULL PRIMARY KEY, Url NVARCHAR(1000), Username NVARCHAR(256), AccessToken NTEXT, RefreshToken NTEXT, Name NVARCHAR(256));
CREATE TABLE ServerDocuments (Id BIGINT NOT NULL PRIMARY KEY, ServerId BIGINT NOT NULL, Name NVARCHAR(256), Data NTEXT);
CREATE TABLE TimelineShares (Id BIGINT NOT NULL PRIMARY KEY, Name NVARCHAR(256), RemoteTimelineId NVARCHAR(256), ServerId BIGINT);
CREATE TABLE FreshBooksDailyTimeEntryPerProjectDocuments (Id BIGINT NOT NULL PRIMARY KEY, Document NTEXT);
CREATE TABLE SeqID (SeqName NVARCHAR(256), SeqID INT);

CREATE TABLE core_folder (
	fl_id INT PRIMARY KEY, fl_name NVARCHAR(256), fl_type INT, fl_guid NVARCHAR(64), fl_updid NVARCHAR(64), fl_order INT);
CREATE TABLE Folder (FolderId INT PRIMARY KEY, Name NVARCHAR(256), Color INT, FolderKey NVARCHAR(256));
CREATE TABLE TimelineGroup (
	FolderId INT, Name NVARCHAR(256), Color INT, DateFrom DATETIME, DateTo DATETIME, IsShared BIT, GroupKey NVARCHAR(256),
	TextData NTEXT, StartTime BIGINT, EndTime BIGINT);
CREATE TABLE TimelineGroup_AutoGuid (
	FolderId INT, Name NVARCHAR(256), Color INT, DateFrom DATETIME, DateTo DATETIME, IsShared BIT, GroupKey NVARCHAR(256),
	TextData NTEXT, StartTime BIGINT, EndTime BIGINT, FolderTransferGuid NVARCHAR(64));
CREATE TABLE CoreDocuments ([Key] NVARCHAR(256), TextData NTEXT);
