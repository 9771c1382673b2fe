using System;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookCalendarTimeline : Timeline
    {
        public const string TypeName = OutlookCalendarLoaderPlugin.TimelineTypeName;

        /// <summary>
        /// Stored under "UseCategories" in Properties and passed to the importer on every load.
        /// </summary>
        public bool UseCategories
        {
            get => GetPropertyValueOrDefault<bool>("UseCategories");
            set => Properties["UseCategories"] = value;
        }

        public OutlookCalendarTimeline(TimelineType timelineType, string typeName, Func<Timeline, string> getDefaultDisplayName) : base(timelineType, typeName, typeName, getDefaultDisplayName)
        {
        }
    }
}
