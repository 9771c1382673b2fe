using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.StartupServices;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Locking;
using Xunit;

namespace Enterprise.Tests.Shared
{
	public class FrameworkTests
	{
		[Fact]
		public async Task SavedSettingsReachLaterSnapshotsAndTheFile()
		{
			// A unique temp file keeps parallel runs from sharing settings.
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
			try
			{
				var settings = new GlobalAppSettings(path);
				// This snapshot is taken before the save, and it must still lack the value
				// afterwards.
				var before = settings.GetSnapshot();
				using (var updater = await settings.CreateUpdaterAsync(CancellationToken.None))
				{
					updater.Set("limit", "3");
					// The value is stored as one string, and read back as an array it is split at
					// the comma with the space trimmed.
					updater.Set("names", "a, b");
					await updater.SaveAsync(CancellationToken.None);
				}

				Assert.Null(before.Get<int?>("limit"));
				Assert.Equal(3, settings.GetSnapshot().Get<int?>("limit"));
				// A new instance on the same path proves the save reached the file, not just
				// memory.
				Assert.Equal(new[] { "a", "b" }, new GlobalAppSettings(path).GetSnapshot().GetArrayOrNull<string>("names"));
				// A missing key gives null, not an empty array.
				Assert.Null(settings.GetSnapshot().GetArrayOrNull<string>("missing"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		class Service : IStartupService
		{
			/// <summary>
			/// These are static because the container creates Service itself. Stop is never
			/// completed, so StopAsync never finishes.
			/// </summary>
			public static TaskCompletionSource<bool> Stop;
			public static bool Started;

			public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
			{
				Started = true;
				return Task.FromResult(default(StartupServiceStartResult));
			}

			public Task StopAsync(CancellationToken cancellationToken)
			{
				return Stop.Task;
			}
		}

		[Fact]
		public async Task ControllerStartsScannedServicesAndGivesUpStoppingAfterTheTimeout()
		{
			var builder = new ContainerBuilder();
			builder.RegisterStartupServices();
			builder.RegisterType<Service>();
			var controller = builder.Build().Resolve<StartupServiceController>();
			Service.Stop = new TaskCompletionSource<bool>();

			await controller.StartAsync(CancellationToken.None);
			Assert.True(Service.Started);
			// Since Stop never completes, ExitAsync has to give up after 100 ms and throw
			// TimeoutException.
			await Assert.ThrowsAsync<TimeoutException>(() => controller.ExitAsync(TimeSpan.FromMilliseconds(100), CancellationToken.None));
		}

		/// <summary>
		/// Only GetTimelinesAsync is used. It returns a single master timeline with key t.
		/// </summary>
		class OneTimeline : ITimelineService
		{
			public Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken)
			{
				return Task.FromResult(new[] { Timeline.CreateMaster("t", "t", null, "e", 1, null, ChangeLogSchemas.Document, new ChangeLog("t", 0, null, null), null, null, null) });
			}

			public Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken) => throw new NotSupportedException();
			public Task DeleteUnusedChangeLogsAsync(Timeline timeline, CancellationToken cancellationToken) => throw new NotSupportedException();
			public Task CollectGarbageAsync(TimeSpan minAge, TimeSpan maxDuration, int maxRows, CancellationToken cancellationToken) => throw new NotSupportedException();
		}

		[Fact]
		public async Task TimelineLockWaitsOneTimeoutThenThrows()
		{
			var service = new TimelineLockService(new OneTimeline());

			using (var held = await service.LockAndGetTimelineForUpdateAsync("t", TimeSpan.FromSeconds(1), CancellationToken.None))
			{
				Assert.Equal("t", held.Timeline.TimelineKey);
				// A second lock on a key already held waits out its 50 ms and then throws.
				await Assert.ThrowsAsync<TimeoutException>(() => service.LockAndGetTimelineForUpdateAsync("t", TimeSpan.FromMilliseconds(50), CancellationToken.None));
			}

			// An unknown key fails at once. After the first lock is disposed, the key can be
			// locked again.
			await Assert.ThrowsAsync<InvalidOperationException>(() => service.LockAndGetTimelineForUpdateAsync("missing", TimeSpan.FromSeconds(1), CancellationToken.None));
			(await service.LockAndGetTimelineForUpdateAsync("t", TimeSpan.FromSeconds(1), CancellationToken.None)).Dispose();
		}
	}
}
