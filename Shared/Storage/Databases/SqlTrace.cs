using System;
using System.Runtime.CompilerServices;
using Finkit.ManicTime.Shared.Profiling;

namespace Shared.Storage.Databases
{
	public static class SqlTrace
	{
		/// <summary>
		/// Times the calling method until the result is disposed.
		/// </summary>
		public static IDisposable Method([CallerMemberName] string method = null)
		{
			return Profiler.NewTask(method);
		}
	}
}
