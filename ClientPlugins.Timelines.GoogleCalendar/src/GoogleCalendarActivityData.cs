namespace ClientPlugins.Timelines.GoogleCalendar
{
	/// <summary>
	/// Key names for data stored with an activity.
	/// </summary>
	public static class GoogleCalendarActivityData
	{
		public const string Id = "Id";
		public const string Description = "Description";
	}
}
