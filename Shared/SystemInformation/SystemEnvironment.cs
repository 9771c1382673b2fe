namespace Finkit.ManicTime.Shared.SystemInformation
{
	/// <summary>
	/// Values are kept as given, and neither is checked for null.
	/// </summary>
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
