using System;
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
		static Timeline Create(string key, string environmentId, ChangeLogSchema schema)
		{
			return Timeline.CreateMaster(key, key, null, environmentId, 7, null, schema, new ChangeLog(key, 0, null, null), null, new SystemEnvironment("d", "os"), null);
		}

		static TimelineConstraintService Service(string maxEnvironments, string allowedSchemas)
		{
			var settings = new GlobalAppSettings();
			using (var updater = settings.CreateUpdaterAsync(CancellationToken.None).Result)
			{
				if (maxEnvironments != null)
					updater.Set("timeline.maxEnvironmentsPerUser", maxEnvironments);
				if (allowedSchemas != null)
					updater.Set("timeline.allowedSchemas", allowedSchemas);
				updater.SaveAsync(CancellationToken.None).Wait();
			}
			return new TimelineConstraintService(settings.GetSnapshot());
		}

		static readonly Timeline[] Existing = { Create("a", "env-A", ChangeLogSchemas.Document), Create("b", "env-B", ChangeLogSchemas.Document), Create("h", "home", ChangeLogSchemas.Document) };

		static Task<IDisposable> CheckAsync(TimelineConstraintService service, Timeline before, Timeline after)
		{
			return service.LockAndAssertUpdateAsync(before, after, ct => Task.FromResult(Existing), ct => Task.FromResult("home"), CancellationToken.None);
		}

		[Fact]
		public async Task LimitsFromTheSettingsRefuseWhatTheyForbid()
		{
			var service = Service("2", "Document,ComputerUsage");

			(await CheckAsync(service, Existing[0], Existing[0].SetProperty("x", "y", true))).Dispose();
			(await CheckAsync(service, null, Create("n", "home", ChangeLogSchemas.ComputerUsage))).Dispose();
			(await CheckAsync(service, null, Create("n", "env-B", ChangeLogSchemas.ComputerUsage))).Dispose();
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "", ChangeLogSchemas.ComputerUsage)));
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "env-A", new ChangeLogSchema("Other", "Other"))));
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "env-A", ChangeLogSchemas.Document)));
			await Assert.ThrowsAsync<TimelineConstraintException>(() => CheckAsync(service, null, Create("n", "env-C", ChangeLogSchemas.ComputerUsage)));

			var afterRefusals = CheckAsync(service, null, Create("n", "env-A", ChangeLogSchemas.ComputerUsage));
			Assert.Same(afterRefusals, await Task.WhenAny(afterRefusals, Task.Delay(5000)));
			(await afterRefusals).Dispose();
		}

		[Fact]
		public async Task WithoutSettingsNothingIsChecked()
		{
			var service = Service(null, null);

			(await CheckAsync(service, null, Create("n", "", new ChangeLogSchema("Other", "Other")))).Dispose();
		}
	}
}
