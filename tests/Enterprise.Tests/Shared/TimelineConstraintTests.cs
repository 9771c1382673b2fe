using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.SystemInformation;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace Enterprise.Tests.Shared
{
	public class TimelineConstraintTests
	{
		/// <summary>
		/// Only key, environment and schema differ between created timelines.
		/// </summary>
		static Timeline Create(string key, string environmentId, ChangeLogSchema schema)
		{
			return Timeline.CreateMaster(key, key, null, environmentId, 7, null, schema, new ChangeLog(key, 0, null, null), null, new SystemEnvironment("d", "os"), null);
		}

		/// <summary>
		/// Two timelines sit in other environments and one in home, all using the Document schema.
		/// </summary>
		static readonly Timeline[] Existing = { Create("a", "env-A", ChangeLogSchemas.Document), Create("b", "env-B", ChangeLogSchemas.Document), Create("h", "home", ChangeLogSchemas.Document) };

		static Task<IDisposable> CheckAsync(TimelineConstraintService service, Timeline before, Timeline after)
		{
			// The existing timelines and the home environment name, home, are supplied as
			// delegates.
			return service.LockAndAssertUpdateAsync(before, after, ct => Task.FromResult(Existing), ct => Task.FromResult("home"), CancellationToken.None);
		}

		[Fact]
		public void ConstraintsExampleRefusesWhatTheLimitsForbid()
		{
			// The regex keeps only the verdict and the text before any further colon.
			var output = TimelineStorageExample.Run("constraints --max-environments 2 --allowed-schemas Document,ComputerUsage");

			// With a limit of 2, a third environment is refused, but the home environment is still
			// allowed.
			Assert.Equal(new[]
			{
				"allowed: update of an existing timeline",
				"refused: new timeline without environment",
				"allowed: new computer usage timeline",
				"refused: second documents timeline",
				"refused: timeline in a third environment",
				"allowed: timeline in the home environment"
			}, Regex.Matches(output, @"^(allowed|refused): [^:\r\n]+", RegexOptions.Multiline).Cast<Match>().Select(m => m.Value));
		}

		[Fact]
		public async Task AnUnlistedSchemaIsRefusedAndARefusalReleasesTheUsersLock()
		{
			var settings = new GlobalAppSettings();
			using (var updater = await settings.CreateUpdaterAsync(CancellationToken.None))
			{
				updater.Set("timeline.maxEnvironmentsPerUser", "2");
				updater.Set("timeline.allowedSchemas", "Document,ComputerUsage");
				await updater.SaveAsync(CancellationToken.None);
			}
			var service = new TimelineConstraintService(settings.GetSnapshot());

			// The Other schema is not in the allowed list.
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "env-A", new ChangeLogSchema("Other", "Other"))));
			// The schema is refused before the user's lock is taken, a third environment under it.
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "env-C", ChangeLogSchemas.ComputerUsage)));

			// If a refusal left the user's lock held, this check would hang. The 10 second delay
			// winning fails the test.
			var afterRefusal = CheckAsync(service, null, Create("n", "env-A", ChangeLogSchemas.ComputerUsage));
			Assert.Same(afterRefusal, await Task.WhenAny(afterRefusal, Task.Delay(10000)));
			(await afterRefusal).Dispose();
		}
	}
}
