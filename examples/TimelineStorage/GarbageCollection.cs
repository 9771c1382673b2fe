using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Autofac;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.DeviceInformation;
using Finkit.ManicTime.Shared.StartupServices;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Locking;

namespace TimelineStorage
{
	/// <summary>
	/// Runs the timeline garbage collector on a database file for one interval, and on until a pass
	/// has deleted the undo logs marked unused, and prints the timelines before and after. A file without timelines
	/// first gets one with an unused undo log.
	/// </summary>
	static class GarbageCollection
	{
		public static int Run(string[] args)
		{
			var path = args.FirstOrDefault();
			if (path == null)
			{
				Console.WriteLine("A database file is needed.");
				return 2;
			}

			var settings = new GlobalAppSettings();
			using (var updater = settings.CreateUpdaterAsync(CancellationToken.None).Result)
			{
				// Defaults to 1 when --interval is missing; the loop below reads the value as
				// seconds.
				updater.Set("timeline.database.garbageCollectorInterval", Program.GetOption(args, "--interval") ?? "1");
				updater.SaveAsync(CancellationToken.None).Wait();
			}

			using (var provider = new SqliteSqlDatabaseProvider())
			{
				// The database is opened before anything in the container resolves it.
				provider.GetDatabase(ConnectionStringFactory.Create(path, false));

				var builder = new ContainerBuilder();
				builder.RegisterInstance(settings);
				// The container does not dispose the provider; the outer using disposes it after
				// the container.
				builder.RegisterInstance(provider).ExternallyOwned();
				// One document database serves the whole container, over the same provider.
				builder.Register(c => new SqliteDocumentDatabaseProvider(provider).CreateDatabase(new SqliteSequence(provider))).As<SqlDocumentDatabase>().SingleInstance();
				builder.RegisterType<SqliteTimelineService>().AsSelf().As<ITimelineService>().SingleInstance();
				builder.RegisterType<TimelineLockService>().SingleInstance();
				builder.RegisterType<TimelineGarbageCollectorService>().SingleInstance();
				builder.RegisterStartupServices();

				using (var container = builder.Build())
				{
					var timelineService = container.Resolve<SqliteTimelineService>();
					// Only a file without timelines gets the example, so timelines already in the
					// file are left untouched by this step.
					if (!timelineService.GetTimelinesAsync(CancellationToken.None).Result.Any())
						timelineService.SaveTimelineAsync(CreateExample(), CancellationToken.None).Wait();
					Print("before", timelineService);

					var controller = container.Resolve<StartupServiceController>();
					Console.WriteLine("collector started: {0}", controller.StartAsync(CancellationToken.None).Result);
					// Waits at least one interval, so one pass runs also when nothing is marked.
					var firstPass = TimeSpan.FromSeconds(settings.GetSnapshot().Get<int>("timeline.database.garbageCollectorInterval") + 0.5);
					var stopwatch = Stopwatch.StartNew();
					// The loop ends after 30 seconds, or once the first interval is over and no
					// timeline has unused undo logs. Example: an interval of 1 waits at least 1.5
					// seconds.
					while (stopwatch.Elapsed < TimeSpan.FromSeconds(30) && (stopwatch.Elapsed < firstPass || timelineService.GetTimelinesAsync(CancellationToken.None).Result.Any(t => t.UndoChangeLogUnusedUtcTimes.Any())))
						Thread.Sleep(100);
					// Gives the running services up to 10 seconds to exit.
					controller.ExitAsync(TimeSpan.FromSeconds(10), CancellationToken.None).Wait();
					Console.WriteLine("collector stopped");

					Print("after", timelineService);
				}
			}
			return 0;
		}

		static Timeline CreateExample()
		{
			// Only undo-1 is marked unused; undo-2 stays in use.
			return Timeline.CreateMaster("example", "example", null, "environment-A", 1, "Example", ChangeLogSchemas.Document, new ChangeLog("example-public", 0, null, null), null, new DeviceInfoReader().GetEnvironment(), null)
				.SetUndoChangeLogs(new[] { new ChangeLog("example-undo-1", 0, null, null), new ChangeLog("example-undo-2", 0, null, null) })
				.MarkUndoChangeLogAsUnused("example-undo-1");
		}

		static void Print(string when, ITimelineService timelineService)
		{
			foreach (var timeline in timelineService.GetTimelinesAsync(CancellationToken.None).Result)
			{
				var undoLogs = timeline.UndoChangeLogs.Select(c => c.ChangeLogKey + (timeline.UndoChangeLogUnusedUtcTimes.ContainsKey(c.ChangeLogKey) ? " (unused)" : ""));
				// DefaultIfEmpty prints "none" for a timeline without undo logs.
				Console.WriteLine("{0}: timeline {1}, undo logs: {2}", when, timeline.TimelineKey, string.Join(", ", undoLogs.DefaultIfEmpty("none")));
			}
		}
	}
}
