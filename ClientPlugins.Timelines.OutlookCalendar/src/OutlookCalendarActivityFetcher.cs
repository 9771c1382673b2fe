using System.Collections.Generic;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Timelines;

using Activity = Finkit.ManicTime.Plugins.Activities.Activity;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    /// <summary>
    /// Reads one day at a time, newest first.
    /// </summary>
    public class OutlookCalendarActivityFetcher : IActivityFetcher
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;

        public OutlookCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory)
        {
            _timelineEntityFactory = timelineEntityFactory;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // Counts down from endDate to startDate inclusive, newest day first. A reversed range
            // yields nothing.
            for (var day = endDate; day >= startDate; day--)
            {
                // Each day is a separate range from day to day + 1, so an event spanning days can
                // appear once per day.
                foreach (var activity in OutlookCalendarDayViewLoader.GetEvents(_timelineEntityFactory, timeline, DateConverter.ToDateTime(day), DateConverter.ToDateTime(day + 1)))
                {
                    yield return activity;
                }
            }
        }
    }
}
