/*
 * Sets up the migrator's Autofac container and an in-memory settings source whose updates it can
 * accept. Most services are registered as single instances, so every consumer in the container
 * shares one object. The document database is built by a factory from the shared provider and
 * sequence rather than by Autofac constructing it directly. A few registrations are exposed under
 * an interface or base type, and consumers must ask for that type.
 */
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Finkit.ManicTime.Shared.DeviceInformation;
using Shared.Storage.AppSettings;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timesheets;
using Shared.Storage.QuickBooksSettings;

namespace CyveTor.Client.Win.Migrator;

public class MigratorModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Registered as a concrete type with one instance, shared by everything resolving
        // ApplicationController.
        builder.RegisterType<ApplicationController>()
        .SingleInstance();
        // This registration sets no lifetime, so Autofac's default applies and each resolve calls
        // GetSnapshot again. Consumers resolved later see the settings as they stand at that later
        // moment.
        builder.Register<IGlobalAppSettingsSnapshot>(c => {
            return c.Resolve<GlobalAppSettings>()
            .GetSnapshot();
        });
        // The factory hands the shared SqliteSequence to the provider once. Because the database
        // is exposed as both SqlDocumentDatabase and DocumentDatabase with SingleInstance, either
        // type resolves to the same object.
        builder.Register<SqlDocumentDatabase>(c => {
            return c.Resolve<SqliteDocumentDatabaseProvider>()
            .CreateDatabase(c.Resolve<SqliteSequence>());
        })
        .AsSelf()
        .As<DocumentDatabase>()
        .SingleInstance();
        builder.RegisterType<SqliteDocumentDatabaseProvider>()
        .SingleInstance();
        builder.RegisterType<SqliteSequence>()
        .SingleInstance();
        // Exposed only as ISqlTimelineDatabaseProvider, so consumers must depend on the interface;
        // the concrete type is not registered under its own name.
        builder.RegisterType<SqlTimelineDatabase>()
        .As<ISqlTimelineDatabaseProvider>()
        .SingleInstance();
        builder.RegisterType<SqliteTimelineService>()
        .As<ITimelineService>()
        .SingleInstance();
        builder.RegisterType<SqliteChangeLogEntityKeyIndexDatabase>()
        .As<IChangeLogEntityKeyIndexDatabase>()
        .SingleInstance();
        builder.RegisterType<DeviceInfoReader>()
        .As<IDeviceInfoReader>()
        .SingleInstance();
        // The target databases below are registered by concrete type, one shared instance each.
        builder.RegisterType<TargetCoreDatabase>()
        .SingleInstance();
        builder.RegisterType<StatisticsDatabase>()
        .SingleInstance();
        builder.RegisterType<TimesheetDatabase>()
        .SingleInstance();
        builder.RegisterType<SettingsDatabase>()
        .SingleInstance();
        builder.RegisterType<LastActiveTagDatabase>()
        .SingleInstance();
        builder.RegisterType<RecentSearchesDatabase>()
        .SingleInstance();
        builder.RegisterType<QuickBooksSettingsDatabase>()
        .SingleInstance();
        builder.RegisterType<TagSourceInstanceDatabase>()
        .SingleInstance();
        builder.RegisterType<TagCombinationListDatabase>()
        .SingleInstance();
        // Resolved per dependency, not shared; every consumer of IStringProtector receives its
        // own DpapiStringProtector.
        builder.RegisterType<DpapiStringProtector>()
        .As<IStringProtector>();
        builder.RegisterType<ProgressReport>()
        .SingleInstance();
    }
}

/// <summary>
/// Holds settings in memory and lets dynamic settings updates replace them through the updater
/// interface.
/// </summary>
public class MigratorSettingsSourceSource : MemorySettingsSource, IDynamicSettingsSourceUpdater
{
    public MigratorSettingsSourceSource(DynamicSettings settings)
        : base(settings)
    {
    }

    /// <summary>
    /// The update is applied synchronously through the base Update call. The returned task is
    /// already complete, so awaiting it never yields.
    /// </summary>
    public Task UpdateAsync(DynamicSettings settings,
        CancellationToken cancellationToken)
    {
        Update(settings);
        return Task.FromResult(true);
    }
}
