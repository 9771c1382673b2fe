// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// Per-server state keyed by ServerId, holding only whether syncing is paused.
    /// </summary>
    public class SourceServerDocument
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public bool IsPaused { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int ServerId { get; set; }
    }
}
