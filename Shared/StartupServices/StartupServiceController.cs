using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace Finkit.ManicTime.Shared.StartupServices
{
	/// <summary>
	/// Starts the registered startup services one after another and stops the started ones on exit.
	/// </summary>
	public class StartupServiceController
	{
		readonly StartupServiceRegistry _registry;
		readonly List<IStartupService> _started = new List<IStartupService>();

		public StartupServiceController(StartupServiceRegistry registry)
		{
			_registry = registry;
		}

		public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
		{
			foreach (var service in _registry.GetServices())
			{
				// Once exit has been notified, no further services are started.
				if (_registry.IsExiting)
					break;

				var result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
				// Added even when the result is not Started, so ExitAsync still stops it.
				_started.Add(service);
				// The first result other than Started is returned, and the remaining services are
				// never started.
				if (result != StartupServiceStartResult.Started)
					return result;
			}

			return StartupServiceStartResult.Started;
		}

		/// <summary>
		/// Stops the started services in reverse order; services still stopping when the timeout
		/// ends are left behind.
		/// </summary>
		public async Task ExitAsync(TimeSpan timeout, CancellationToken cancellationToken)
		{
			_registry.NotifyExiting();
			using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
			{
				timeoutSource.CancelAfter(timeout);
				// The last service started is stopped first. The list is copied and cleared, so a
				// second ExitAsync stops nothing again.
				var services = _started.AsEnumerable().Reverse().ToArray();
				_started.Clear();
				// Task.Run lets the timeout race even a StopAsync that blocks synchronously.
				var stopping = Task.Run(async () =>
				{
					foreach (var service in services)
						await service.StopAsync(timeoutSource.Token).ConfigureAwait(false);
				});

				// On timeout the stopping task keeps running in the background.
				if (await Task.WhenAny(stopping, Task.Delay(timeout)).ConfigureAwait(false) != stopping)
					throw new TimeoutException("Startup services did not stop within " + timeout + ".");

				// Rethrows any failure from a StopAsync.
				await stopping.ConfigureAwait(false);
			}
		}
	}

	public static class StartupServiceRegistrations
	{
		public static void RegisterStartupServices(this ContainerBuilder builder)
		{
			// Single instance, registered both as itself and as its interface, so the controller
			// and the services share one registry.
			builder.RegisterType<StartupServiceRegistry>().AsSelf().As<IStartupServiceRegistry>().SingleInstance();
			builder.RegisterType<StartupServiceController>().SingleInstance();
		}
	}
}
