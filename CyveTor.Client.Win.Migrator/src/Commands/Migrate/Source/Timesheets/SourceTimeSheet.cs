// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using Finkit.ManicTime.Shared.TimeSheet;

using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// Saved timesheet view as read from the source. It has no constructor or logic, so
    /// reference-typed members such as DateRangeViewSave, ColumnsViewSave and RoundViewSave stay
    /// null unless set, and value types keep their defaults, such as 0 or false.
    /// </summary>
    public class SourceTimeSheet
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceDateRangeViewSave DateRangeViewSave { get; set; }

        /// <summary>
        /// Typed with the TotalType enum imported at the top, so any value read into it must map
        /// onto that enum's members.
        /// </summary>
        public TotalType TotalByViewSave { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceColumnsViewSave ColumnsViewSave { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceTimelineSelectViewSave TimelineSelectViewSave { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceRoundViewSave RoundViewSave { get; set; }

        public string Filter { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool UseTimeFormat { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string Name { get; set; }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string NameTranslationKey { get; set; }
        /// <summary>
        /// ViewKey, TimelineKey and UserKey are opaque strings here. No lookup ties them to
        /// TimelineId or UserId.
        /// </summary>
        public string ViewKey { get; set; }

        public int Type { get; set; }

        public int FolderId { get; set; }

        public string TagPath { get; set; }

        /// <summary>
        /// TagNames, FilteredTagNames, GroupByTags, ComputedValues, BrowserState and
        /// TimelineColorFilters are kept as raw strings. Whatever inner format they carry is not
        /// parsed by this class.
        /// </summary>
        public string TagNames { get; set; }

        public string FilteredTagNames { get; set; }

        public int PredefinedRange { get; set; }

        public int TimesheetCalculateTime { get; set; }

        public int ShowMode { get; set; }

        public bool ShowDayWeekAndMonthSpan { get; set; }

        public DateTime CreatedTimestamp { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedTimestamp, so an unset deletion time is null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? DeletedTimestamp { get; set; }

        public int UserId { get; set; }

        public int ServerType { get; set; }

        public string UserName { get; set; }

        public string UserKey { get; set; }

        public int TimelineId { get; set; }

        public string GroupByTags { get; set; }

        public string TimelineKey { get; set; }

        public string ComputedValues { get; set; }

        public string BrowserState { get; set; }

        public string TimelineColorFilters { get; set; }

        /// <summary>
        /// IsSynchronized and IsShared are independent flags. Nothing here stops both from being
        /// set, or requires one for the other.
        /// </summary>
        public bool IsSynchronized { get; set; }

        public bool IsShared { get; set; }
    }
}
