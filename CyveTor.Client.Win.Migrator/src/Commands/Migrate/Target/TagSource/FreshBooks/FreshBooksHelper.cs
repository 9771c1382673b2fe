/*
 * Turns one source FreshBooks tag source instance into target form. Its SettingsJson is read as
 * the source settings, and every field is copied into a FreshBooksTagSourceSettings. The per-day,
 * per-project time entry records read from the source database become
 * FreshBooksDailyTimeEntryPerProjectDocument entries. The result is serialized back into the same
 * document, which is then returned.
 */
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
	public static class FreshBooksHelper
	{
		public static SourceTagSourceInstanceDocument MigrateDocument(
			SourceTagSourceInstanceDocument document,
			SourceDatabaseReader sourceDatabaseReader,
			CancellationToken cancellationToken)
		{
			var sourceSettings = (SourceFreshBooksTagSourceSettings)JsonConvert.DeserializeObject(document.SettingsJson, typeof(SourceFreshBooksTagSourceSettings));
			
			// The read takes no instance key, so every record it returns goes into this instance's
			// settings.
			var sourceDailyTimeEntriesPerProject = sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken);
			
			var settings = new FreshBooksTagSourceSettings
			{
				FreshBooksOAuthCredentials = sourceSettings.FreshBooksOAuthCredentials,
				GroupByOption = sourceSettings.GroupByOption,
				LastWorkUpdateFrom = sourceSettings.LastWorkUpdateFrom,
				LastWorkUpdateTo = sourceSettings.LastWorkUpdateTo,
				ProjectModelItems = sourceSettings.ProjectModelItems,
				EnableRounding = sourceSettings.EnableRounding,
				NeverRoundToZero = sourceSettings.NeverRoundToZero,
				RoundingPrecisionInMinutes = sourceSettings.RoundingPrecisionInMinutes,
				RoundingOption = sourceSettings.RoundingOption,
				Documents = sourceDailyTimeEntriesPerProject
					.Select(x => new FreshBooksDailyTimeEntryPerProjectDocument
					{
						PluginOwnedTimeEntryIds = x.PluginOwnedTimeEntryIds,
						Index = $"{x.Date}_{x.ProjectId}"
					})
					.ToArray()
			};
            
			document.SettingsJson = JsonConvert.SerializeObject(settings);
			return document;
		}	
	}
}
