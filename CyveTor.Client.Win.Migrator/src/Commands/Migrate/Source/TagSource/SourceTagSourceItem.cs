// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// One cached tag entry: its tag values and notes; either may be null.
    /// </summary>
    public class SourceTagSourceItem
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string[] Tags { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Notes { get; set; }
    }
}
