namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Timeline record as read from the source database; all values are set once in the constructor
    /// and are read-only afterwards.
    /// </summary>
    public class SourceTimeline
    {
        public int TimelineId { get; set; }
        public string TypeName { get; }
        public string DisplayName { get; }
        public int DisplayOrder { get; }
        public string GenericTypeName { get; }
        public string SourceTypeName { get; }
        public string SourceAddress { get; }
        public int UpdateInterval { get; }
        public string TextData { get; }
        public string Name { get; set; }
        public string DataDirectory { get; set; }
        public int TimelineType { get; set; }
        public int TimelineImportanceType { get; set; }
        public string FolderKey { get; set; }

        public SourceTimeline()
        {
        }

        public SourceTimeline(
            int timelineId, 
            string typeName, 
            string displayName,
            int displayOrder,
            string genericTypeName,
            string sourceTypeName,
            string sourceAddress,
            int updateInterval,
            string textData)
        {
            TimelineId = timelineId;
            TypeName = typeName;
            DisplayName = displayName;
            DisplayOrder = displayOrder;
            GenericTypeName = genericTypeName;
            SourceTypeName = sourceTypeName;
            SourceAddress = sourceAddress;
            UpdateInterval = updateInterval;
            TextData = textData;
        }
    }
}
