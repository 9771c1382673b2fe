using System;
using Finkit.ManicTime.Shared.SystemInformation;

namespace Finkit.ManicTime.Shared.DeviceInformation
{
	public interface IDeviceInfoReader
	{
		SystemEnvironment GetEnvironment();
	}

	public class DeviceInfoReader : IDeviceInfoReader
	{
		public SystemEnvironment GetEnvironment()
		{
			// The OS version is the full text of Environment.OSVersion, not just the number.
			return new SystemEnvironment(Environment.MachineName, Environment.OSVersion.ToString());
		}
	}
}
