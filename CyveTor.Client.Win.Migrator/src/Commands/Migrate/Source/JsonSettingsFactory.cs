using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class JsonSettingsFactory
	{
		/// <summary>
		/// Settings for the JSON documents stored in the source database.
		/// </summary>
		public static JsonSerializerSettings Create() => new JsonSerializerSettings();
	}
}
