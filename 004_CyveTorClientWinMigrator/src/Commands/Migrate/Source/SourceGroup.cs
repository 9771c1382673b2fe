namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Group record as read from the source; FolderId is null when the group belongs to no folder.
    /// </summary>
    public class SourceGroup
    {
        public int GroupId { get; }
        public string DisplayName { get; }
        public int Color { get; }
        public byte[] Icon16 { get; }
        public byte[] Icon32 { get; }
        public int? FolderId { get; }
        public string TextData { get; }
        public string Key { get; }
        public bool DeleteWhenNotUsed { get; }
        public bool SkipColor { get; }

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
