using System;

namespace Finkit.ManicTime.Shared.Views
{
	public class ThreadsDispatcher
	{
		public static readonly ThreadsDispatcher UIOperation = new ThreadsDispatcher();

		/// <summary>
		/// Runs the operation directly on the calling thread and returns its result.
		/// </summary>
		public T Invoke<T>(Func<T> operation)
		{
			return operation();
		}
	}
}
