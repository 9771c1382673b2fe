namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// Tags and Notes stay null unless set.
    /// </summary>
    public class SourceLastPomodoroTag
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }
}
