/*
 * Migrates a server tag source instance only when its stored RemoteUniqueId equals the one from
 * MigrationInfo, and returns null otherwise; on a match, its settings are replaced with a new
 * ServerTagSourceSettings built from an empty string.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
	public static class ServerTagsHelper
	{
		public static SourceTagSourceInstanceDocument MigrateDocument(SourceTagSourceInstanceDocument document, MigrationInfo migrationInfo)
		{
			var sourceSettings = (SourceServerTagSourceSettings)JsonConvert.DeserializeObject(document.SettingsJson, typeof(SourceServerTagSourceSettings));
			
			if(migrationInfo.GetRemoteUniqueId() != sourceSettings.RemoteUniqueId)
				return null;
			
			var settings = new ServerTagSourceSettings(string.Empty);
			
			document.SettingsJson = JsonConvert.SerializeObject(settings);
			return document;
		}
	}
}
