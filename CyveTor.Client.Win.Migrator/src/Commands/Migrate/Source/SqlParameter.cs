namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>
	/// A named value for one placeholder of a source query.
	/// </summary>
	public class SqlParameter
	{
		public SqlParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public object Value { get; }
	}
}
