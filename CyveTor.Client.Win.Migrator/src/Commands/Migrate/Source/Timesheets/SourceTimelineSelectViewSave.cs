// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// Timelines chosen in a saved timesheet view; may be null when absent.
    /// </summary>
    public class SourceTimelineSelectViewSave
    {
        public string[] SelectedTimelines { get; set; }
    }
}
