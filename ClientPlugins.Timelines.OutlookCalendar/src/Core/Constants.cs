namespace ClientPlugins.Timelines.OutlookCalendar.Core
{
    public static class Constants
    {
        /// <summary>
        /// Shared default for the timeline update interval.
        /// </summary>
        public const int DefaultTimelineUpdateInterval = 60;
    }
}
