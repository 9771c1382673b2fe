using System;
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Common.Servers.Repositories;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public class ExchangeCalendarDayViewLoader : IDayViewLoader
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly IPasswordEncryptor _passwordEncryptor;

        public ExchangeCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory, IPasswordEncryptor passwordEncryptor)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _passwordEncryptor = passwordEncryptor;
        }

        /// <summary>
        /// Returns at once and loads on a task-pool thread. onLoadComplete is called from that
        /// thread, once per timeline, with a one-entry dictionary.
        /// </summary>
        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                foreach (var timeline in timelinesWithTimestamps.Keys)
                {
                    // A failure on one timeline is reported for that timeline alone, with a null
                    // result, and the loop goes on to the next timeline.
                    try
                    {
                        var activities = GetActivities(_timelineEntityFactory, _passwordEncryptor, timeline, fromLocalTime, toLocalTime);
                        onLoadComplete(new Dictionary<Timeline, DayViewLoadResult> { { timeline, new DayViewLoadResult(activities, new Folder[0], null) } }, null);
                    }
                    catch (Exception exception)
                    {
                        onLoadComplete(new Dictionary<Timeline, DayViewLoadResult> { { timeline, null } }, exception);
                    }
                }
            });
        }

        /// <summary>
        /// One group for the timeline and one activity per calendar item; timed items are clipped
        /// to the range and all-day items fill it.
        /// </summary>
        internal static Activity[] GetActivities(ITimelineEntityFactory timelineEntityFactory, IPasswordEncryptor passwordEncryptor, Timeline timeline, DateTime from, DateTime to)
        {
            // The cast throws for any other timeline type. BeginLoad reports that through
            // onLoadComplete; the fetcher passes it on to the caller.
            var exchangeCalendarTimeline = (ExchangeCalendarTimeline)timeline;
            var items = ExchangeCalendarService.GetCalendarItems(exchangeCalendarTimeline.Username, passwordEncryptor.DecryptPassword(exchangeCalendarTimeline.EncryptedPassword), from, to);
            // One group is made per call and shared by every activity from this range.
            var group = timelineEntityFactory.Create<Group>(timeline);
            group.Title = exchangeCalendarTimeline.Username;
            group.SetDisplayKey(group.Title);
            group.SetColor(exchangeCalendarTimeline.Color);
            return items.Select(item =>
            {
                var activity = timelineEntityFactory.Create<Activity>(timeline);
                // A null ItemId stores null as the native data.
                activity.SetNativeData0(item.ItemId?.Id);
                activity.Title = item.Subject + (string.IsNullOrWhiteSpace(item.Location) ? "" : ", " + item.Location);
                activity.Group = group;
                // Example: for a range of 00:00 to 24:00, an item from 22:00 the day before to
                // 02:00 becomes 00:00 to 02:00. All-day items take the whole range, whatever their
                // own times.
                activity.StartTime = item.IsAllDayEvent || item.Start < from ? from : item.Start;
                activity.EndTime = item.IsAllDayEvent || item.End > to ? to : item.End;
                activity.IsAllDay = item.IsAllDayEvent;
                return activity;
            }).ToArray();
        }
    }
}
