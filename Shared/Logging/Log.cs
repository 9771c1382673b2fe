using System;
using System.Globalization;
using System.Reflection;

namespace Shared.Logging
{
	public enum LogLevels
	{
		Debug,
		Info,
		Warning,
		Error
	}

	/// <summary>
	/// The one log writer: every logger of the framework writes its lines here, to standard output.
	/// </summary>
	public static class Log
	{
		static readonly object WriteLock = new object();

		public static void WriteLine(LogLevels level, string message)
		{
			lock (WriteLock)
			{
				Console.Out.WriteLine("{0} [{1}] {2}", DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture), level, message);
				Console.Out.Flush();
			}
		}

		public static TimeMeasurement TimeMeasurement(MethodBase method)
		{
			return new TimeMeasurement(method.DeclaringType?.Name + "." + method.Name);
		}
	}
}
