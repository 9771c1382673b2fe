// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using Finkit.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// One saved timesheet from the older client; each nested view setting may be null when absent
    /// from the stored data, so readers should check before use.
    /// </summary>
    public class SourceTimeSheet
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public SourceDateRangeViewSave DateRangeViewSave { get; set; }

        /// <summary>
        /// Uses the shared TotalType enum, so stored values must map onto its members.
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
    }
}
