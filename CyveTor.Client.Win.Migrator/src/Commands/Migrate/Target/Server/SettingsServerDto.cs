using System;
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server
{
    /// <summary>
    /// A server account as kept in the new settings, its tokens protected.
    /// </summary>
    public class SettingsServerDto
    {
        public string ServerId { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string Name { get; set; }
        public bool IsPrimary { get; set; }
    }

    public static class TargetMigrationReader
    {
        /// <summary>
        /// The old server accounts, the first one the primary, with their new ids entered in the
        /// migration's server map; returns the primary's old id with the accounts.
        /// </summary>
        public static Tuple<int?, SettingsServerDto[]> Read(SourceDatabaseReader reader, IStringProtector protector, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            var servers = reader.GetServers(cancellationToken).OrderBy(s => s.ServerId).ToArray();
            var dtos = servers.Select((server, index) =>
            {
                var serverId = Guid.NewGuid().ToString("N");
                migrationInfo.SourceServerIdToTargetServerIdMap[(int)server.ServerId] = serverId;
                return new SettingsServerDto
                {
                    ServerId = serverId,
                    Url = server.Url,
                    Username = server.Username,
                    AccessToken = protector.Protect(server.AccessToken),
                    RefreshToken = protector.Protect(server.RefreshToken),
                    Name = server.Name,
                    IsPrimary = index == 0
                };
            }).ToArray();
            return Tuple.Create(servers.Length == 0 ? (int?)null : (int)servers[0].ServerId, dtos);
        }
    }

    public static class SettingsValidator
    {
        /// <summary>
        /// The primary server must be one of the migrated ones; it becomes the migration's primary.
        /// </summary>
        public static void Validate(MigrationInfo migrationInfo, int? primarySourceServerId)
        {
            if (primarySourceServerId.HasValue && !migrationInfo.SourceServerIdToTargetServerIdMap.ContainsKey(primarySourceServerId.Value))
                throw new InvalidOperationException("The primary server " + primarySourceServerId + " was not migrated.");
            migrationInfo.SetPrimaryServer(primarySourceServerId);
        }
    }
}
