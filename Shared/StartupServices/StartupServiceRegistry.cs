using System.Linq;
using Autofac;

namespace Finkit.ManicTime.Shared.StartupServices
{
	/// <summary>
	/// Knows every component of the container that is a startup service, whatever it is
	/// registered as.
	/// </summary>
	public class StartupServiceRegistry : IStartupServiceRegistry
	{
		readonly ILifetimeScope _scope;

		public StartupServiceRegistry(ILifetimeScope scope)
		{
			_scope = scope;
		}

		public bool IsExiting { get; private set; }

		public void NotifyExiting()
		{
			IsExiting = true;
		}

		public IStartupService[] GetServices()
		{
			return _scope.ComponentRegistry.Registrations
				.Where(r => typeof(IStartupService).IsAssignableFrom(r.Activator.LimitType))
				.GroupBy(r => r.Activator.LimitType)
				.Select(g => (IStartupService)_scope.ResolveService(g.Last().Services.First()))
				.ToArray();
		}
	}
}
