using System;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace TimelineStorage
{
	/// <summary>
	/// Checks a set of timeline updates of one user against the limits given on the command line
	/// and prints which pass.
	/// </summary>
	static class Constraints
	{
		const string HomeEnvironmentId = "home";

		public static int Run(string[] args)
		{
			var settings = new GlobalAppSettings();
			// The limits are saved to the global settings before the service reads its snapshot,
			// so the options given on the command line take effect.
			using (var updater = settings.CreateUpdaterAsync(CancellationToken.None).Result)
			{
				var maxEnvironments = Program.GetOption(args, "--max-environments");
				var allowedSchemas = Program.GetOption(args, "--allowed-schemas");
				if (maxEnvironments != null)
					updater.Set("timeline.maxEnvironmentsPerUser", maxEnvironments);
				if (allowedSchemas != null)
					updater.Set("timeline.allowedSchemas", allowedSchemas);
				updater.SaveAsync(CancellationToken.None).Wait();
			}

			var service = new TimelineConstraintService(settings.GetSnapshot());
			var existing = new[]
			{
				Create("documents-A", "environment-A", ChangeLogSchemas.Document),
				Create("documents-B", "environment-B", ChangeLogSchemas.Document),
				Create("documents-home", HomeEnvironmentId, ChangeLogSchemas.Document)
			};

			var refused = 0;
			// New timelines pass null as before; this update passes the same timeline as its own
			// before.
			refused += Check(service, existing, "update of an existing timeline", existing[0], existing[0].SetProperty("Color", "red", true));
			// The environment id is empty here, not null.
			refused += Check(service, existing, "new timeline without environment", null, Create("new", "", ChangeLogSchemas.ComputerUsage));
			refused += Check(service, existing, "new computer usage timeline", null, Create("new", "environment-A", ChangeLogSchemas.ComputerUsage));
			refused += Check(service, existing, "second documents timeline", null, Create("new", "environment-A", ChangeLogSchemas.Document));
			refused += Check(service, existing, "timeline in a third environment", null, Create("new", "environment-C", ChangeLogSchemas.ComputerUsage));
			refused += Check(service, existing, "timeline in the home environment", null, Create("new", HomeEnvironmentId, ChangeLogSchemas.ComputerUsage));
			// Six checks are run, and each refused one adds 1 to the count.
			Console.WriteLine("{0} of 6 updates refused", refused);
			return 0;
		}

		static Timeline Create(string key, string environmentId, ChangeLogSchema schema)
		{
			// Every test timeline has owner 1, so all of them count toward the same user's limits.
			return Timeline.CreateMaster(key, key, null, environmentId, 1, null, schema, new ChangeLog(key + "-public", 0, null, null), null, new DeviceInfoReader().GetEnvironment(), null);
		}

		static int Check(TimelineConstraintService service, Timeline[] existing, string description, Timeline before, Timeline after)
		{
			try
			{
				// Result wraps failures in AggregateException. Only a TimelineConstraintException
				// counts as refused, and any other exception propagates. The returned lock is
				// disposed at once.
				service.LockAndAssertUpdateAsync(before, after, ct => Task.FromResult(existing), ct => Task.FromResult(HomeEnvironmentId), CancellationToken.None).Result.Dispose();
				Console.WriteLine("allowed: {0}", description);
				return 0;
			}
			catch (AggregateException ex) when (ex.InnerException is TimelineConstraintException)
			{
				Console.WriteLine("refused: {0}: {1}", description, ex.InnerException.Message);
				return 1;
			}
		}
	}
}
