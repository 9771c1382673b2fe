// Stands in for the desktop client's day-view loading and search-fetching interfaces.
using System;
using System.Collections.Generic;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Timelines;

namespace Finkit.ManicTime.Client.Views.DayView
{
    public interface IDayViewLoader
    {
        void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete);
    }

    public class DayViewLoadResult
    {
        public DayViewLoadResult(IEnumerable<Activity> activities, Folder[] folders, object timestamp = null)
        {
            Activities = activities;
            Folders = folders;
            Timestamp = timestamp;
        }

        public IEnumerable<Activity> Activities { get; }

        public Folder[] Folders { get; }

        public object Timestamp { get; }
    }
}

namespace Finkit.ManicTime.Client.Plugins
{
    public interface IActivityFetcher
    {
        IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData);
    }

    /// <summary>
    /// Days are numbered from 1 January 2000 (day 0).
    /// </summary>
    public static class DateConverter
    {
        private static readonly DateTime FirstDay = new DateTime(2000, 1, 1);

        public static DateTime ToDateTime(int day)
        {
            return FirstDay.AddDays(day);
        }

        public static int ToDay(DateTime date)
        {
            return (int)(date.Date - FirstDay).TotalDays;
        }
    }
}
