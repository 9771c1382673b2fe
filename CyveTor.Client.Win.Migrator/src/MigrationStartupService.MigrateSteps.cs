/*
 * Each migration step opens a scope from DisposableFactory, logs, reads through
 * sourceDatabaseReader, converts with TargetConverter and saves to a target database, passing the
 * token throughout. Recent searches and QuickBooks settings skip saving when conversion yields
 * null. Dynamic settings are built by four ordered calls before a single save. Tag source
 * instances are saved before tag combination lists, so the lists can use their new ids.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using Shared.Logging;

internal partial class MigrationStartupService : IStartupService
{
	private async Task MigrateRecentSearchesAsync(MigrationInfo migration, CancellationToken token)
	{
		using (DisposableFactory.Create(StringTable.Get(8076), null))
		{
			Log.WriteLine(LogLevels.Info, StringTable.Get(7807));

			var recentSearches = TargetConverter.Convert(sourceDatabaseReader.GetRecentSearches(token), migration);

			// A null conversion result means nothing is saved; the using block still disposes the
			// scope on this early return.
			if (recentSearches == null)
				return;

			await recentSearchesDatabase.SaveAsync(recentSearches, token).ConfigureAwait(false);
		}
	}

	private async Task MigrateQuickBooksSettingsAsync(CancellationToken token)
	{
		using (DisposableFactory.Create(StringTable.Get(7772), null))
		{
			Log.WriteLine(LogLevels.Info, StringTable.Get(7731));

			var quickBooksSettings = TargetConverter.Convert(sourceDatabaseReader.GetQuickBooksExportSettings(token));

			if (quickBooksSettings == null)
				return;

			await quickBooksSettingsDatabase.SaveAsync(quickBooksSettings, token).ConfigureAwait(false);
		}
	}

	private async Task MigrateDynamicSettingsAsync(MigrationInfo migrationInfo, CancellationToken token)
	{
		using (DisposableFactory.Create(StringTable.Get(7700), null))
		{
			Log.WriteLine(LogLevels.Info, StringTable.Get(7681));

			var settings = new DynamicSettings();

			// The settings are passed by ref, so each later call sees, and may replace, what
			// earlier calls set.
			ApplyTargetSettings(migrationInfo, ref settings, token);
			LoadSourceSettings(ref settings, token);
			ApplyTagShortcutSettings(ref settings, token);
			ApplyPinnedTagSettings(ref settings, token);

			await settingsDatabase.SaveAsync(settings, token).ConfigureAwait(false);
		}
	}

	private async Task MigrateTagSourcesAsync(MigrationInfo migrationInfo, CancellationToken token)
	{
		using (DisposableFactory.Create(StringTable.Get(7927), null))
		{
			Log.WriteLine(LogLevels.Info, StringTable.Get(7910));

			var tagIdMap = new Dictionary<int, int>();
			var instanceDocuments = TargetConverter.GetTagSourceInstances(sourceDatabaseReader, migrationInfo, token);

			foreach (var instance in instanceDocuments)
			{
				int tagId = instance.Item1;
				var document = instance.Item2;
				var savedDocument = await tagSourceInstanceDatabase.SaveAsync(document, token).ConfigureAwait(false);
				// Maps each source tag id to the id assigned on save; a repeated source tag id
				// makes Add throw after that document was already saved.
				tagIdMap.Add(tagId, savedDocument.TagSourceInstanceId);
			}

			// This must run after the loop, since it reads the filled id map.
			var combinationLists = TargetConverter.GetTagCombinationLists(sourceDatabaseReader, tagIdMap, token);

			foreach (var combinationList in combinationLists)
				await tagCombinationListDatabase.SaveAsync(combinationList, token).ConfigureAwait(false);
		}
	}
}
