// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
// ReSharper disable InconsistentNaming
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Holds one cached result of a tag source instance. The constructor leaves Tags and Timestamp
    /// null, so only a property setter or deserializer fills them.
    /// </summary>
    public class SourceTagSourceInstanceCacheDocument
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceTagSourceItem[] Tags { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Timestamp { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public long TagSourceInstanceId { get; set; }

        public long TagSetId { get; set; }

        /// <summary>
        /// Both bounds are nullable, so a cache entry may have an open start, an open end, or both.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string CacheData { get; set; }

        /// <summary>
        /// Nullable here, while SourceTagSourceInstanceDocument.InstanceVersion is a plain int, so
        /// comparing the two needs a null case.
        /// </summary>
        public int? InstanceVersion { get; set; }

        public SourceTagSourceInstanceCacheDocument()
        {
        }

        /// <summary>
        /// Copies the six values as given, with no checks. An end before its start, or a null
        /// CacheData, is kept unchanged.
        /// </summary>
        public SourceTagSourceInstanceCacheDocument(long tagSourceInstanceId, long tagSetId, DateTime? startDate, DateTime? endDate, string cacheData, int? instanceVersion)
        {
            TagSourceInstanceId = tagSourceInstanceId;
            TagSetId = tagSetId;
            StartDate = startDate;
            EndDate = endDate;
            CacheData = cacheData;
            InstanceVersion = instanceVersion;
        }
    }
}
