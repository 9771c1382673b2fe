namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Adds nothing to TagNoteCombination; it exists as a separate document type for stopwatch
    /// state.
    /// </summary>
    public class LastStopwatchTag : TagNoteCombination
    {
        public LastStopwatchTag(string[] tags, string notes) : base(tags, notes)
        {
        }
    }
}
