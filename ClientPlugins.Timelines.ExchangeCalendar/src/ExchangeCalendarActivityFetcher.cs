using System.Collections.Generic;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Common.Servers.Repositories;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    /// <summary>
    /// Reads one day at a time, newest first.
    /// </summary>
    public class ExchangeCalendarActivityFetcher : IActivityFetcher
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly IPasswordEncryptor _passwordEncryptor;

        public ExchangeCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory, IPasswordEncryptor passwordEncryptor)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _passwordEncryptor = passwordEncryptor;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // Counts down from endDate to startDate inclusive, so the newest day comes first. If
            // startDate is after endDate, nothing is yielded.
            for (var day = endDate; day >= startDate; day--)
            {
                // Each day is fetched as its own range from day to day + 1. An item that crosses
                // midnight is therefore returned once for each day it touches, clipped to that
                // day.
                foreach (var activity in ExchangeCalendarDayViewLoader.GetActivities(_timelineEntityFactory, _passwordEncryptor, timeline, DateConverter.ToDateTime(day), DateConverter.ToDateTime(day + 1)))
                {
                    yield return activity;
                }
            }
        }
    }
}
