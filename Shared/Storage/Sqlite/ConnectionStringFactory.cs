using System.Data.Common;

namespace Shared.Storage.Sqlite
{
	public static class ConnectionStringFactory
	{
		internal const string DataSourceKey = "Data Source";
		internal const string RepairKey = "Repair";

		/// <summary>
		/// With repair, the indexes of the database are rebuilt when it is opened.
		/// </summary>
		public static string Create(string path, bool repair)
		{
			return new DbConnectionStringBuilder
			{
				{ DataSourceKey, path },
				{ RepairKey, repair }
			}.ConnectionString;
		}
	}
}
