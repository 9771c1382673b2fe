using System.Threading.Tasks;
using Finkit.ManicTime.Shared.Logging;

namespace Finkit.ManicTime.Shared.AsyncHelpers
{
	public static class TaskExtensions
	{
		/// <summary>
		/// Lets the task run on unobserved; a fault is logged.
		/// </summary>
		public static void Forget(this Task task)
		{
			task.ContinueWith(t => Log.Exception(t.Exception), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
		}
	}
}
