/*
 * Holds settings read for one source database. The id and instance name are fixed by the
 * constructor, while the tag shortcut text, its default flag and the SourceTagShortcut list are
 * set afterwards.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceDatabaseSettings
	{
		public string DatabaseId { get; }
		public string InstanceName { get; }
		public bool? IsDefaultInstanceName { get; }
		public string TagShortcuts { get; set; }
		public bool? TagShortcutsAreDefault { get; set; }
		public SourceTagShortcut[] TagShortcutList { get; set; }
		public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
		{
			DatabaseId = databaseId;
			InstanceName = instanceName;
			IsDefaultInstanceName = isDefaultInstanceName;
		}
	}
}
