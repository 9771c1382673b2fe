using Autofac;

namespace Finkit.ManicTime.Shared.Ioc
{
	public interface IServiceLocator
	{
		T GetInstance<T>();
	}

	public class AutofacServiceLocator : IServiceLocator
	{
		readonly IContainer _container;

		public AutofacServiceLocator(IContainer container)
		{
			_container = container;
		}

		public T GetInstance<T>()
		{
			return _container.Resolve<T>();
		}
	}
}

namespace Finkit.ManicTime.Shared.ObjectBuilding
{
	/// <summary>
	/// Builds a concrete type from the services registered so far.
	/// </summary>
	public interface IObjectBuilder
	{
		T Build<T>();
	}
}
