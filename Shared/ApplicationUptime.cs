using System;

namespace Finkit.ManicTime.Shared
{
	public static class ApplicationUptime
	{
		/// <summary>
		/// Reports zero until Initialize supplies a source.
		/// </summary>
		static Func<TimeSpan> _getUptime = () => TimeSpan.Zero;

		public static TimeSpan Uptime => _getUptime();

		/// <summary>
		/// Later calls replace the source.
		/// </summary>
		public static void Initialize(Func<TimeSpan> getUptime)
		{
			_getUptime = getUptime;
		}
	}
}
