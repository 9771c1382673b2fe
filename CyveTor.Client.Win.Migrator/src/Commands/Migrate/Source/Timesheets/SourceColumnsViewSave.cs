/*
 * Serializable settings for a timesheet column view: comment inclusion, zero-column hiding and
 * column types.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceColumnsViewSave
    {
        public bool IncludeComments { get; set; }
        public bool HideZeroResultColumns { get; set; }
        public int[] ColumnTypes { get; set; }
    }
}
