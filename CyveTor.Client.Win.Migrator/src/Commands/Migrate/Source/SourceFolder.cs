/*
 * Holds one folder row from the source and has no logic of its own. Identity and display values
 * (DisplayName, Color, Key) can be set only through the four-argument constructor. The timeline,
 * pin, suspend-adjustment, timestamp and server fields have setters and are filled after
 * construction.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Folder record as read from the source database, keyed by FolderId.
    /// </summary>
    public class SourceFolder
    {
        public int FolderId { get; set; }
        /// <summary>
        /// DisplayName, Color and Key have no setter, so an instance built with the parameterless
        /// constructor keeps them null or zero for its whole lifetime.
        /// </summary>
        public string DisplayName { get; }
        public int Color { get; }
        public string Key { get; }
        public string FolderKey { get; set; }
        public string Name { get; set; }
        public string TimelineFolderName { get; set; }
        public string TimelineFolderKey { get; set; }
        public int GroupId { get; set; }
        public DateTime DateFromUtc { get; set; }
        public DateTime DateToUtc { get; set; }
        public bool AssumeSuspendAfterInactivity { get; set; }
        public bool AdjustSuspendEnabled { get; set; }
        public int AdjustSuspendThreshold { get; set; }
        public DateTime AdjustSuspendFrom { get; set; }
        public bool IsPinned { get; set; }
        public DateTime PinnedLastUsedUtc { get; set; }
        public DateTime CreatedTimestampUTC { get; set; }
        public DateTime DeletedTimestampUtc { get; set; }
        public bool IsSynchronized { get; set; }
        public int ServerFolderId { get; set; }
        public string ServerFolderKey { get; set; }
        public int ServerTimelineId { get; set; }
        public string ServerTimelineKey { get; set; }
        public int ServerGroupId { get; set; }
        public bool IsShared { get; set; }
        public int ServerType { get; set; }

        public SourceFolder()
        {
        }

        /// <summary>
        /// FolderId keeps a setter, so it can still be remapped after this constructor runs, and
        /// every other settable field stays at its default here.
        /// </summary>
        public SourceFolder(int folderId, string displayName, int color, string key)
        {
            FolderId = folderId;
            DisplayName = displayName;
            Color = color;
            Key = key;
        }
    }
}
