namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class ComputerUsageDiscovery
	{
		/// <summary>
		/// Computer usage groups are keyed by their display key.
		/// </summary>
		public static string GetKey(string displayKey) => displayKey;
	}
}
