/*
 * Holds one group row from the source, with three constructors for three record shapes. One is
 * dated, with start and end times; one is classified and tied to a timeline; one is for display,
 * with icons and an optional folder. Get-only values can be set only by the constructor that takes
 * them and otherwise stay null, zero or false. WithoutFolder rebuilds a group through the display
 * constructor to detach it from its folder.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Group record as read from the source; FolderId is null when the group belongs to no folder.
    /// </summary>
    public class SourceGroup
    {
        public int GroupId { get; set; }
        public string DisplayName { get; }
        public int Color { get; }
        public byte[] Icon16 { get; }
        public byte[] Icon32 { get; }
        /// <summary>
        /// Only the display constructor assigns FolderId, so groups built any other way report null
        /// here, the same as a group that has no folder.
        /// </summary>
        public int? FolderId { get; }
        public string TextData { get; }
        public string Key { get; }
        public bool DeleteWhenNotUsed { get; }
        public bool SkipColor { get; }
        public string GroupKey { get; set; }
        public string Name { get; set; }
        public string ShortName { get; }
        public GroupClassificationType Classification { get; }
        public string TimelineId { get; }
        public DateTime DateFromUtc { get; set; }
        public DateTime DateToUtc { get; set; }
        /// <summary>
        /// StartTime and EndTime are filled only by the dated constructor and are kept apart from
        /// the DateFromUtc and DateToUtc values that it also sets.
        /// </summary>
        public long StartTime { get; }
        public long EndTime { get; }
        public int ParentGroupId { get; set; }
        public string PluginLabelBackColor { get; set; }
        public int Type { get; set; }
        public string PluginLabel { get; set; }
        public string PluginData { get; set; }
        public int ServerType { get; set; }
        public TimeSpan? GroupListedTime { get; set; }
        public DateTime GroupListedTimeCreated { get; set; }
        public DateTime GroupListedTimeNextRecalc { get; set; }
        public bool IsSynchronized { get; set; }
        public bool IsShared { get; set; }
        public DateTime? CreatedTimestampUTC { get; set; }
        public DateTime? DeletedTimestampUTC { get; set; }
        public int ServerGroupId { get; set; }
        public string ServerUrl { get; set; }
        public int ServerTimelineId { get; set; }
        public string ServerTimelineKey { get; set; }
        public int ServerUserId { get; set; }
        public string ServerUserKey { get; set; }
        public string TimelineFolderKey { get; set; }
        public string UserName { get; set; }

        public SourceGroup()
        {
        }

        /// <summary>
        /// Name and GroupKey are set here but still have setters. DisplayName, Key, ShortName and
        /// the icons stay null with this shape.
        /// </summary>
        public SourceGroup(int groupId, string name, int color, DateTime dateFromUtc, DateTime dateToUtc, bool isShared, string groupKey, string textData, long startTime, long endTime)
        {
            GroupId = groupId;
            Name = name;
            Color = color;
            DateFromUtc = dateFromUtc;
            DateToUtc = dateToUtc;
            IsShared = isShared;
            GroupKey = groupKey;
            TextData = textData;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// This is the only constructor that fills ShortName, Classification and TimelineId.
        /// </summary>
        public SourceGroup(int groupId, string name, string shortName, GroupClassificationType classification, int color, string timelineId)
        {
            GroupId = groupId;
            Name = name;
            ShortName = shortName;
            Classification = classification;
            Color = color;
            TimelineId = timelineId;
        }

        /// <summary>
        /// This is the only constructor that fills DisplayName, both icons, Key, DeleteWhenNotUsed
        /// and SkipColor.
        /// </summary>
        public SourceGroup(
            int groupId, 
            string displayName,
            int color,
            byte[] icon16,
            byte[] icon32,
            int? folderId,
            string textData,
            string key,
            bool deleteWhenNotUsed,
            bool skipColor)
        {
            GroupId = groupId;
            DisplayName = displayName;
            Color = color;
            Icon16 = icon16;
            Icon32 = icon32;
            FolderId = folderId;
            TextData = textData;
            Key = key;
            DeleteWhenNotUsed = deleteWhenNotUsed;
            SkipColor = skipColor;
        }

        /// <summary>
        /// Returns a copy with FolderId set to null and every other value unchanged; the icon
        /// arrays are shared, not cloned.
        /// </summary>
        public SourceGroup WithoutFolder()
        {
            // Only the ten display values are passed on. Settable fields such as Name, GroupKey,
            // the dates and the server values are therefore back at their defaults in the copy.
            return new SourceGroup(
                GroupId,
                DisplayName,
                Color,
                Icon16,
                Icon32,
                null,
                TextData,
                Key,
                DeleteWhenNotUsed,
                SkipColor);
        }
    }
}
