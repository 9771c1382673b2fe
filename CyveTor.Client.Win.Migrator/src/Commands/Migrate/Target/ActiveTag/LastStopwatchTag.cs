namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Adds nothing to TagCombinationDto; it exists as a separate document type for stopwatch
    /// state.
    /// </summary>
    public class LastStopwatchTag : TagSource.TagCombinationDto
    {
        public LastStopwatchTag(string[] tags, string notes) : base(tags, notes)
        {
        }
    }
}
