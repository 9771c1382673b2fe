using System;

namespace Finkit.ManicTime.Shared.SystemInformation
{
	public class SystemEnvironment
	{
		public SystemEnvironment(string deviceName, string operatingSystemName)
		{
			DeviceName = deviceName;
			OperatingSystemName = operatingSystemName;
		}

		public string DeviceName { get; }
		public string OperatingSystemName { get; }
	}
}

namespace Finkit.ManicTime.Shared.DeviceInformation
{
	using Finkit.ManicTime.Shared.SystemInformation;

	public interface IDeviceInfoReader
	{
		SystemEnvironment GetEnvironment();
	}

	public class DeviceInfoReader : IDeviceInfoReader
	{
		public SystemEnvironment GetEnvironment()
		{
			return new SystemEnvironment(Environment.MachineName, Environment.OSVersion.ToString());
		}
	}
}

namespace Finkit.ManicTime.Shared.TimeSheet
{
	public enum RoundingOption
	{
		Nearest,
		Up,
		Down
	}

	public enum TotalType
	{
		Duration,
		Billable
	}
}

namespace Finkit.ManicTime.Shared.Views
{
	using System.Threading;

	/// <summary>
	/// Runs operations on the UI thread's synchronization context once the host has set it, else
	/// on the calling thread.
	/// </summary>
	public class ThreadsDispatcher
	{
		public static readonly ThreadsDispatcher UIOperation = new ThreadsDispatcher();

		public SynchronizationContext Context { get; set; }

		public T Invoke<T>(Func<T> operation)
		{
			var context = Context;
			if (context == null || context == SynchronizationContext.Current)
				return operation();

			var result = default(T);
			context.Send(_ => result = operation(), null);
			return result;
		}
	}
}
