using System.Threading;
using System.Threading.Tasks;

namespace Finkit.ManicTime.Shared.StartupServices
{
	public enum StartupServiceStartResult
	{
		Started
	}

	/// <summary>
	/// A service that runs from application start until exit.
	/// </summary>
	public interface IStartupService
	{
		Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);
		Task StopAsync(CancellationToken cancellationToken);
	}

	public interface IStartupServiceRegistry
	{
		void NotifyExiting();
	}
}
