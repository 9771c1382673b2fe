namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves
{
    /// <summary>
    /// Both fields stay null when absent from the text data.
    /// </summary>
    public class MovesTextData : TimelineTextData<MovesTextData>
    {
        public string UserId { get; set; }

        public string Name { get; set; }
    }
}
