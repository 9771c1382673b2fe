/*
 * Performs a one-time migration at startup. StartAsync awaits each step in a fixed order and
 * passes a single MigrationInfo to the steps that take one. After the last step it marks
 * MigrationResult as completed and reports completion. The tag-shortcut step copies the serialized
 * shortcuts into global app settings only when they are not the defaults, and saves the shortcut
 * list inside a database transaction. StopAsync does no work.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using Finkit.ManicTime.Logging;
using Finkit.ManicTime.Shared.StartupServices;

partial class MigrationStartupService : IStartupService
{
    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        // One instance is created for each start and shared by the steps that take it, so state
        // can pass from one step to a later one.
        var migrationInfo = new MigrationInfo();

        await MigrateTagShortcutsAsync(cancellationToken).ConfigureAwait(false);
        await MigrateTagSourcesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateDynamicSettingsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await LoadTimelinesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await CopyTimesheetsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await CopyStatisticsAsync(cancellationToken).ConfigureAwait(false);
        await CopyActiveTagAsync(cancellationToken).ConfigureAwait(false);
        await MigrateRecentSearchesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);
        await MigrateQuickBooksSettingsAsync(cancellationToken).ConfigureAwait(false);

        // This line runs only if every step returns without throwing, so a cancellation or a
        // failure leaves Completed unset.
        MigrationResult.Completed = true;
        progressReport.ReportCompleted();

        return default(StartupServiceStartResult);
    }

    /// <summary>
    /// For example, DisplayOrder/DirectoryOrder pairs (2,0), (1,5) and (1,3) are returned in the
    /// order (1,3), (1,5), (2,0).
    /// </summary>
    private static IEnumerable<SourceTimeline> OrderTimelines(IEnumerable<SourceTimeline> timelines)
    {
        // DirectoryOrder only breaks ties between timelines with equal DisplayOrder.
        return timelines.OrderBy(t => t.DisplayOrder).ThenBy(t => t.DirectoryOrder);
    }

    private async Task MigrateTagShortcutsAsync(CancellationToken cancellationToken)
    {
        using (Log.BeginOperation("Tag shortcuts migration", null))
        {
            var databaseSettings = sourceDatabaseReader.GetDatabaseSettings(cancellationToken);
            // Returning here skips both the settings write and the shortcut-list save, but the
            // remaining steps in StartAsync still run.
            if (databaseSettings == null)
            {
                Log.Error("No server token.");
                return;
            }

            if (!string.IsNullOrEmpty(databaseSettings.TagShortcuts))
            {
                bool? tagShortcutsAreDefault = databaseSettings.TagShortcutsAreDefault;
                // An explicit false copies the shortcuts and true skips them. A missing flag
                // copies them only when the string differs from the serialized defaults.
                if (tagShortcutsAreDefault == false ||
                        (!tagShortcutsAreDefault.HasValue && databaseSettings.TagShortcuts != TagShortcutDefaults.Create().Serialize()))
                {
                    using (var settingsUpdater = await globalAppSettings.CreateUpdaterAsync(cancellationToken).ConfigureAwait(false))
                    {
                        settingsUpdater.Set("TagShortcuts", databaseSettings.TagShortcuts);
                        await settingsUpdater.SaveAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            // The list is saved even when the TagShortcuts string was empty or was not copied to
            // settings.
            using (var transaction = await sqlDatabase.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                await targetCoreDatabase.SaveTagShortcutsAsync(transaction, databaseSettings.TagShortcutList, cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
            => Task.FromResult(false);
}
