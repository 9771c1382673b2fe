// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    /// <summary>
    /// A server link read from JSON; ServerId is the key other records such as timeline shares and
    /// tag sources use to refer to it.
    /// </summary>
    public class SourceServer
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public int ServerId { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string Url { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string Username { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public string Password { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        // ReSharper disable once UnusedMember.Global
        public bool SyncTagsFromServer { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // via json
        public ApproveServerTagsType ApproveServerTagsType { get; set; }
    }
}
