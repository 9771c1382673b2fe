/*
 * Picks a job by the first argument; constraints and gc get the remaining arguments, and GetOption
 * reads a flag's value from them. A missing or unknown job prints usage and returns 2.
 */
using System;
using System.Linq;

namespace TimelineStorage
{
	/// <summary>
	/// Runs one job of the timeline storage library; the first argument names it.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			switch (args.FirstOrDefault())
			{
				case "records":
					Records.Run();
					return 0;
				case "constraints":
					return Constraints.Run(args.Skip(1).ToArray());
				case "gc":
					return GarbageCollection.Run(args.Skip(1).ToArray());
				default:
					Console.WriteLine("Usage: TimelineStorage.exe records");
					Console.WriteLine("       TimelineStorage.exe constraints [--max-environments N] [--allowed-schemas A,B]");
					Console.WriteLine("       TimelineStorage.exe gc <database file> [--interval seconds]");
					return 2;
			}
		}

		public static string GetOption(string[] args, string name)
		{
			var index = Array.IndexOf(args, name);
			// Only the first occurrence of the flag counts, e.g. {"--interval","5"} gives "5"; a
			// flag that is absent or last in the array gives null.
			return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
		}
	}
}
