using System;

namespace Finkit.ManicTime.Shared.Plugins
{
	/// <summary>
	/// Marks the class of a plugin assembly that the host creates to load the plugin.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class PluginAttribute : Attribute
	{
	}

	public interface IServiceRegistry
	{
		void RegisterInstance<T>(T instance);

		/// <summary>
		/// Registers T, built from the services registered so far.
		/// </summary>
		void RegisterInstance<T>();
	}
}

namespace Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager
{
	/// <summary>
	/// What the host tells a plugin about itself: its name and its configuration folders.
	/// </summary>
	public class PluginContext
	{
		readonly string _globalConfigDirectory;
		readonly string _localConfigDirectory;

		public PluginContext(string pluginName, string globalConfigDirectory, string localConfigDirectory)
		{
			PluginName = pluginName;
			_globalConfigDirectory = globalConfigDirectory;
			_localConfigDirectory = localConfigDirectory;
		}

		public string PluginName { get; }

		public string GetGlobalConfigDirectory()
		{
			return _globalConfigDirectory;
		}

		public string GetLocalConfigDirectory()
		{
			return _localConfigDirectory;
		}
	}
}
