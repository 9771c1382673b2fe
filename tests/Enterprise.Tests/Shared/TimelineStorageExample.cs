using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Enterprise.Tests.Shared
{
	static class TimelineStorageExample
	{
		public static string Run(string arguments)
		{
			// The path is quoted so a space in the output directory does not split it into two
			// arguments.
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TimelineStorage.exe") + "\" " + arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			using (var process = Process.Start(start))
			{
				// Output is read to the end before WaitForExit, or a full pipe could block the
				// child process forever.
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}
	}
}
