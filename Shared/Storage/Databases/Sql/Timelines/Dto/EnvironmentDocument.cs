namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
	/// <summary>
	/// An environment that timelines are updated from, by its id.
	/// </summary>
	public class EnvironmentDocument
	{
		public string id { get; set; }
	}
}
