namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// Base classification of a row in Groups.
	/// </summary>
	public enum Classification
	{
		Activity,
		ActivityGroup
	}

	public enum GroupClassificationType
	{
		Activity,
		ActivityGroup
	}
}
