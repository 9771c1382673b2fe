/*
 * Builds the stores a migration writes into and a reader over the source database, all fixed at
 * construction. It then folds two kinds of source data, tag shortcuts and pinned tags, into a
 * DynamicSettings value the caller owns. The constructor must run with the global settings already
 * holding the target database path, because the target SQL database is opened there. Each Apply
 * helper takes the settings by ref and replaces the caller's variable with the value returned by
 * With, so callers need to keep using the same variable afterwards.
 */
using System.Linq;
using System.Threading;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.DeviceInformation;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.AppSettings;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Every dependency is stored exactly as injected, with no null checks, so a missing service
    /// fails only when it is first used.
    /// </summary>
    private readonly TargetCoreDatabase targetCoreDatabase;
    private readonly IDeviceInfoReader deviceInfoReader;
    private readonly ISqlDatabase sqlDatabase;
    private readonly ITimelineService timelineService;
    private readonly IChangeLogEntityKeyIndexDatabase changeLogEntityKeyIndex;
    private readonly GlobalAppSettings globalAppSettings;
    private readonly ProgressReport progressReport;
    private readonly StatisticsDatabase statisticsDatabase;
    private readonly TimesheetDatabase timesheetDatabase;
    private readonly LastActiveTagDatabase lastActiveTagDatabase;
    private readonly RecentSearchesDatabase recentSearchesDatabase;
    private readonly Shared.Storage.QuickBooksSettings.QuickBooksSettingsDatabase quickBooksSettingsDatabase;
    private readonly Shared.Storage.AppSettings.SettingsDatabase settingsDatabase;
    private readonly TagSourceInstanceDatabase tagSourceInstanceDatabase;
    private readonly TagCombinationListDatabase tagCombinationListDatabase;
    private readonly IStringProtector stringProtector;
    private readonly SourceDatabaseReader sourceDatabaseReader;

    private const double maxProgressPercent = 95d;

    /// <summary>
    /// The fields are assigned first, and the two derived objects are built last from the
    /// configuration. Two fields take differently named parameters: changeLogEntityKeyIndex comes
    /// from changeLogEntityIndexDatabase, and lastActiveTagDatabase from activeTagDatabase.
    /// </summary>
    public MigrationStartupService(
        MigrateConfiguration migrateConfig,
        SqliteSqlDatabaseProvider databaseProvider,
        TargetCoreDatabase targetCoreDatabase,
        IDeviceInfoReader deviceInfoReader,
        ITimelineService timelineService,
        IChangeLogEntityKeyIndexDatabase changeLogEntityIndexDatabase,
        GlobalAppSettings globalAppSettings,
        ProgressReport progressReport,
        StatisticsDatabase statisticsDatabase,
        TimesheetDatabase timesheetDatabase,
        LastActiveTagDatabase activeTagDatabase,
        RecentSearchesDatabase recentSearchesDatabase,
        Shared.Storage.QuickBooksSettings.QuickBooksSettingsDatabase quickBooksSettingsDatabase,
        Shared.Storage.AppSettings.SettingsDatabase settingsDatabase,
        TagSourceInstanceDatabase tagSourceInstanceDatabase,
        TagCombinationListDatabase tagCombinationListDatabase,
        IStringProtector stringProtector)
    {
        this.targetCoreDatabase = targetCoreDatabase;
        this.deviceInfoReader = deviceInfoReader;
        this.timelineService = timelineService;
        changeLogEntityKeyIndex = changeLogEntityIndexDatabase;
        this.globalAppSettings = globalAppSettings;
        this.progressReport = progressReport;
        this.statisticsDatabase = statisticsDatabase;
        this.timesheetDatabase = timesheetDatabase;
        lastActiveTagDatabase = activeTagDatabase;
        this.recentSearchesDatabase = recentSearchesDatabase;
        this.quickBooksSettingsDatabase = quickBooksSettingsDatabase;
        this.settingsDatabase = settingsDatabase;
        this.tagSourceInstanceDatabase = tagSourceInstanceDatabase;
        this.tagCombinationListDatabase = tagCombinationListDatabase;
        this.stringProtector = stringProtector;
        // The target SQL database is opened from the database path in the current global settings
        // snapshot, so that setting must be in place before this service is constructed; the
        // repair flag from the configuration is passed to this database, the password to the source
        // reader below.
        sqlDatabase = SqlDatabaseFactory.GetDatabase(
            databaseProvider,
            ConnectionStringFactory.Create(
                globalAppSettings.GetSnapshot().Get<string>(GlobalSettingsNames.DatabasePath),
                ConfigurationMapper.GetIsDatabaseRepair(migrateConfig)));
        // The source reader is built from the input path that SourcePathResolver derives from the
        // same configuration, together with the configured password. It is the only source of data
        // for both Apply helpers.
        sourceDatabaseReader = SourceReaderFactory.Create(
            SourcePathResolver.GetInputPath(migrateConfig),
            ConfigurationMapper.GetPassword(migrateConfig));
    }

    /// <summary>
    /// Adds the key "S_TagShortcuts" only when the source has at least one shortcut. With none, the
    /// caller's settings are left exactly as passed in.
    /// </summary>
    private void ApplyTagShortcutSettings(
        ref Finkit.ManicTime.Shared.DynamicSettings dynamicSettings,
        CancellationToken cancellationToken)
    {
        // The using block disposes the scope when the read finishes, including when the reader
        // throws.
        using (DisposableFactory.Create("MigrateCommandHandler.MigrateTargetTables", null))
        {
            // The sequence is materialized once, so the Any check and the stored value come from
            // the same single enumeration of the reader's result.
            var shortcuts = sourceDatabaseReader.GetTagShortcuts(cancellationToken).ToArray();
            if (shortcuts.Any())
            {
                // The array is stored as it is. For example, three shortcuts read from the source
                // become one "S_TagShortcuts" entry holding those three.
                dynamicSettings = dynamicSettings.With("S_TagShortcuts", shortcuts);
            }
        }
    }

    /// <summary>
    /// Unlike shortcuts, pinned tags are screened only for null. An empty collection is therefore
    /// still written and replaces any earlier "S_PinnedTags" value.
    /// </summary>
    private void ApplyPinnedTagSettings(
        ref Finkit.ManicTime.Shared.DynamicSettings dynamicSettings,
        CancellationToken cancellationToken)
    {
        using (DisposableFactory.Create("MigrateCommandHandler.MigrateUserSettings", null))
        {
            // The reader's result is passed on without copying or enumerating it here, so it is
            // evaluated by whoever later reads the settings.
            var pinnedTags = sourceDatabaseReader.GetPinnedTags(cancellationToken);
            if (pinnedTags != null)
            {
                // On null this assignment is skipped, and the caller's existing settings value
                // stays as it was.
                dynamicSettings = dynamicSettings.With("S_PinnedTags", pinnedTags);
            }
        }
    }
}
