using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Has no members of its own and carries only the values copied from the old record.
    /// </summary>
    public class LastActiveTagController : JsonValuesDocument
    {
    }
}
