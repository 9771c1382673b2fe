namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
	public static class MigrationInfoExtensions
	{
		/// <summary>
		/// The new id of the primary server; null without one or when it was not migrated.
		/// </summary>
		public static string GetRemoteUniqueId(this MigrationInfo migrationInfo)
		{
			string remoteUniqueId;
			return migrationInfo.PrimarySourceServerId != null && migrationInfo.SourceServerIdToTargetServerIdMap.TryGetValue(migrationInfo.PrimarySourceServerId.Value, out remoteUniqueId) ? remoteUniqueId : null;
		}
	}
}
