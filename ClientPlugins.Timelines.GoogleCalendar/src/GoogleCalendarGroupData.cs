namespace ClientPlugins.Timelines.GoogleCalendar
{
	/// <summary>
	/// Key names for data stored with a group.
	/// </summary>
	public static class GoogleCalendarGroupData
	{
		public const string Id = "Id";
		public const string Color = "Color";
		public const string CalendarIds = "CalendarIds";
	}
}
