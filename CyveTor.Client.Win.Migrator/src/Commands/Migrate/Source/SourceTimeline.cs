/*
 * Holds one timeline row from the source and turns it into the values of a view timeline.
 * TryGetViewTimelineValues copies Name and State directly and hands the rest of the conversion to
 * the plugin helper. It then writes the address the helper returns back into Data. The type names,
 * display name and update interval are fixed by the nine-argument constructor.
 */
using System;
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Timeline record as read from the source database.
    /// </summary>
    public class SourceTimeline
    {
        public int TimelineId { get; set; }
        public string TypeName { get; }
        public string DisplayName { get; }
        public int DisplayOrder { get; set; }
        public string GenericTypeName { get; }
        public string SourceTypeName { get; }
        public string SourceAddress { get; set; }
        public int UpdateInterval { get; }
        public string TextData { get; set; }
        public string Name { get; set; }
        public string DataDirectory { get; set; }
        public int TimelineType { get; set; }
        public int TimelineImportanceType { get; set; }
        public string FolderKey { get; set; }
        public int DirectoryOrder { get; set; }
        /// <summary>
        /// No constructor assigns Plugin or the other settable fields below, so they are filled
        /// after construction.
        /// </summary>
        public TimelinePluginEnum Plugin { get; set; }
        public string SchemaName { get; set; }
        public string TimelineKey { get; set; }
        public string ClientKey { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime Start { get; set; }
        public long Length { get; set; }
        public string Data { get; set; }
        public string State { get; set; }

        public SourceTimeline()
        {
        }

        /// <summary>
        /// Values of the view timeline made from this timeline under the given key, its data the
        /// migrated address; false when its plugin's settings cannot be carried over.
        /// </summary>
        public bool TryGetViewTimelineValues(string timelineKey, MigrationInfo migrationInfo, out string name, out string state, out string type, out Dictionary<string, object> customData)
        {
            // Name and State are copied before the helper runs, so they are set even when the
            // method returns false.
            name = Name;
            state = State;
            string sourceAddress;
            // The helper's first out value is discarded. Only the address, type and custom data
            // reach the caller.
            var migrated = TimelinePluginsHelper.MigrateTargetValues(this, timelineKey, migrationInfo, out _, out sourceAddress, out type, out customData);
            // Data is overwritten on every call, including when the helper returns false. A later
            // read therefore sees the last helper address rather than the value read from the
            // source.
            Data = sourceAddress;
            return migrated;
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
