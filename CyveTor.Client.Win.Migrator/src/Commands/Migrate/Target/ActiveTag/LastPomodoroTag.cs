namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Adds nothing to the tag combination, and the type alone marks it as the last pomodoro tag.
    /// </summary>
    public class LastPomodoroTag : TagSource.TagCombinationDto
    {
        public LastPomodoroTag(string[] tags, string notes) : base(tags, notes)
        {
        }
    }
}
