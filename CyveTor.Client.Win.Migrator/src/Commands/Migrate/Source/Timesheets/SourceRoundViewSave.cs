// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// Rounding settings of a saved timesheet view, filled from stored JSON; property names must
    /// match the stored keys to be read.
    /// </summary>
    public class SourceRoundViewSave
    {
        public bool EnableRounding { get; set; }

        public int RoundingPrecision { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public Finkit.ManicTime.Shared.TimeSheet.RoundingOption RoundingOption { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool NeverRoundToZero { get; set; }
    }
}
