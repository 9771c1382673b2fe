namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// How tags from a server are approved; stored as a number.
    /// </summary>
    public enum ApproveServerTagsType
    {
    }
}
