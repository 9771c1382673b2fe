namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// Identity of the source database and its instance; IsDefaultInstanceName may be null when
	/// unknown.
	/// </summary>
	public class SourceDatabaseSettings
	{
		public string DatabaseId { get; }
		public string InstanceName { get; }
		public bool? IsDefaultInstanceName { get; }
		public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
		{
			DatabaseId = databaseId;
			InstanceName = instanceName;
			IsDefaultInstanceName = isDefaultInstanceName;
		}
	}
}
