using System;
using System.Diagnostics;

namespace Shared.Logging
{
	/// <summary>
	/// Logs the time from creation to disposal under the given name.
	/// </summary>
	public sealed class TimeMeasurement : IDisposable
	{
		readonly string _name;
		readonly Stopwatch _stopwatch = Stopwatch.StartNew();

		public TimeMeasurement(string name)
		{
			_name = name;
		}

		public void Dispose()
		{
			if (!_stopwatch.IsRunning)
				return;

			_stopwatch.Stop();
			Log.WriteLine(LogLevels.Debug, string.Format("{0} took {1} ms", _name, _stopwatch.ElapsedMilliseconds));
		}
	}
}
