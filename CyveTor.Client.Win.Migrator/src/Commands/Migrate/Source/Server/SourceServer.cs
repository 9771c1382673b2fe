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
        public long ServerId { get; set; }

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

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string Name { get; set; }

        public int CreateTimeUtc { get; set; }

        public string ServerAddress { get; set; }

        public string ServerName { get; set; }

        public int Port { get; set; }

        public ApproveServerTagsType ApproveTagSetup { get; set; }

        public SourceServer()
        {
        }

        public SourceServer(long serverId, string url, string username, string accessToken, string refreshToken, string name)
        {
            ServerId = serverId;
            Url = url;
            Username = username;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Name = name;
        }
    }
}
