/*
 * Holds one group list row from the source in one of two shapes: named with a classification, or
 * with a delete flag and an optional color. Both shapes carry the member group ids. The remaining
 * fields have setters and are filled after construction.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Group list record; GroupIds refers to SourceGroup.GroupId values, and Color is null when
    /// none is stored.
    /// </summary>
    public class SourceGroupList
    {
        public int GroupListId { get; set; }
        public bool DeleteWhenNotUsed { get; }
        public int? Color { get; }
        /// <summary>
        /// The array passed to either constructor is stored by reference, not copied. With the
        /// parameterless constructor it stays null.
        /// </summary>
        public int[] GroupIds { get; }
        public string GroupListKey { get; set; }
        public string Name { get; set; }
        public string ShortName { get; }
        public GroupClassificationType Classification { get; }
        public bool ShowInFolder { get; set; }
        public TimeSpan? LastDisplayedInterval { get; set; }
        public bool LastDisplayedIntervalWithChildren { get; set; }
        /// <summary>
        /// This is kept as a string, separate from GroupIds, and neither constructor touches it.
        /// </summary>
        public string ListedGroupIds { get; set; }
        public DateTime CreatedTimestamp { get; set; }
        public DateTime? DeletedTimestamp { get; set; }
        public bool IsSynchronized { get; set; }
        public bool IsShared { get; set; }
        public int ServerGroupListId { get; set; }
        public string ServerGroupListKey { get; set; }
        public int ServerUserId { get; set; }

        public SourceGroupList()
        {
        }

        public SourceGroupList(int groupListId, string name, string shortName, GroupClassificationType classification, int[] groupIds)
        {
            GroupListId = groupListId;
            Name = name;
            ShortName = shortName;
            Classification = classification;
            GroupIds = groupIds;
        }

        /// <summary>
        /// Name, ShortName and Classification stay null or at their defaults with this shape.
        /// </summary>
        public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
        {
            GroupListId = groupListId;
            DeleteWhenNotUsed = deleteWhenNotUsed;
            Color = color;
            GroupIds = groupIds;
        }
    }
}
