using System;
using Shared.Logging;
using Finkit.ManicTime.Shared.Profiling;

namespace Finkit.ManicTime.Logging
{
	public static class Log
	{
		/// <summary>
		/// Returns the profiler task named after the operation.
		/// </summary>
		public static IDisposable BeginOperation(string name, object state)
		{
			return Profiler.NewTask(name);
		}

		public static void Error(string message)
		{
			global::Shared.Logging.Log.WriteLine(LogLevels.Error, message);
		}
	}
}

namespace Finkit.ManicTime.Shared.Logging
{
	public static class Log
	{
		public static void Exception(Exception exception)
		{
			// The full exception text, including the stack trace, is written at Error level.
			global::Shared.Logging.Log.WriteLine(LogLevels.Error, exception.ToString());
		}

		public static void Debug(string format, object arg)
		{
			// string.Format throws if the format string is malformed.
			global::Shared.Logging.Log.WriteLine(LogLevels.Debug, string.Format(format, arg));
		}
	}

	public static class ApplicationLog
	{
		public static void WriteError(Exception exception)
		{
			Log.Exception(exception);
		}
	}
}

namespace Finkit.ManicTime.Shared
{
	public static class Logger
	{
		public static void Info(string message)
		{
			global::Shared.Logging.Log.WriteLine(LogLevels.Info, message);
		}
	}

	public class ManicTimeLogger
	{
		public static readonly ManicTimeLogger Instance = new ManicTimeLogger();

		/// <summary>
		/// Written at Info level, like Logger.Info.
		/// </summary>
		public void Log(string message)
		{
			global::Shared.Logging.Log.WriteLine(LogLevels.Info, message);
		}
	}
}

namespace Finkit.ManicTime.Shared.Profiling
{
	public static class Profiler
	{
		public static IDisposable NewTask(string name)
		{
			return new TimeMeasurement(name);
		}
	}
}
