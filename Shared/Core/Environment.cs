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
	public class ThreadsDispatcher
	{
		public static readonly ThreadsDispatcher UIOperation = new ThreadsDispatcher();

		public T Invoke<T>(Func<T> operation)
		{
			return operation();
		}
	}
}
