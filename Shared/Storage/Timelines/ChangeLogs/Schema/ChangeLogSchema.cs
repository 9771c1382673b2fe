using System.Linq;

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
	public sealed class ChangeLogSchemaType
	{
		public ChangeLogSchemaType(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	/// <summary>
	/// Kind of data a timeline's change logs hold, and the table their entities go to.
	/// </summary>
	public sealed class ChangeLogSchema
	{
		public ChangeLogSchema(string typeName, string tableName)
		{
			Type = new ChangeLogSchemaType(typeName);
			TableName = tableName;
		}

		public ChangeLogSchemaType Type { get; }
		public string TableName { get; }
	}

	public static class ChangeLogSchemas
	{
		public static readonly ChangeLogSchema Document = new ChangeLogSchema("Document", "Documents");
		public static readonly ChangeLogSchema ComputerUsage = new ChangeLogSchema("ComputerUsage", "ComputerUsage");

		static readonly ChangeLogSchema[] All = { Document, ComputerUsage };
		static readonly string[] DisplayNames = { "Documents", "Computer usage" };

		/// <summary>
		/// Null for a schema that is not known here.
		/// </summary>
		public static string GetDisplayName(string schemaName)
		{
			var index = All.Select(s => s.Type.Name).ToList().IndexOf(schemaName);
			return index < 0 ? null : DisplayNames[index];
		}
	}
}
