using System;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar
{
	public class GoogleCalendarTimeline : Timeline
	{
		public static readonly string DefaultName = "Google Calendar";

		public GoogleCalendarTimeline(TimelineType timelineType, string typeName, Func<Timeline, string> getDefaultDisplayName)
			: base(timelineType, typeName, typeName, getDefaultDisplayName)
		{
		}

		/// <summary>
		/// Each property is kept in Properties under its own name and read back through
		/// GetPropertyValueOrDefault, so renaming a key loses stored values.
		/// </summary>
		public string ApplicationName
		{
			get => GetPropertyValueOrDefault<string>("ApplicationName");
			set => Properties["ApplicationName"] = value;
		}

		public string[] SelectedGoogleCalendars
		{
			get => GetPropertyValueOrDefault<string[]>("SelectedGoogleCalendars");
			set => Properties["SelectedGoogleCalendars"] = value;
		}

		public string Email
		{
			get => GetPropertyValueOrDefault<string>("Email");
			set => Properties["Email"] = value;
		}
	}
}
