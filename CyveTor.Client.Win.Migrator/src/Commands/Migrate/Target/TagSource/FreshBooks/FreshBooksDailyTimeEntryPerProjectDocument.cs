/*
 * Records the time entry ids for one project on one day, keyed by Index, which joins the date and
 * the project id with an underscore; CreateIndex builds that key, and GetDate and GetProjectId
 * split it apart again.
 */
using System;
using System.Globalization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
	public class FreshBooksDailyTimeEntryPerProjectDocument
	{
		private string[] _pluginOwnedTimeEntryIds;
		private string _index;
		
		public string[] PluginOwnedTimeEntryIds
		{
			get { return _pluginOwnedTimeEntryIds; }
			set { _pluginOwnedTimeEntryIds = value; }
		}
		
		public string Index
		{
			get { return _index; }
			set { _index = value; }
		}
		
		public DateTime GetDate()
		{
			return Convert.ToDateTime(Index.Split(new []{'_'})[0]);
		}

		public int GetProjectId()
		{
			// Takes the second underscore-separated piece, so an index ending in _42 yields 42;
			// text that is not a number makes Convert.ToInt32 throw.
			return Convert.ToInt32(Index.Split(new []{'_'})[1]);
		}
		
		public static string CreateIndex(string projectId, DateTime date)
		{
			return $"{date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}_{projectId}";
		}
		
		public static FreshBooksDailyTimeEntryPerProjectDocument CreateNew(string projectId, DateTime date)
		{
			var document = new FreshBooksDailyTimeEntryPerProjectDocument();
			document.PluginOwnedTimeEntryIds = new string[0];
			document.Index = CreateIndex(projectId, date);
			return document;
		}
	}
}
