using System;
using System.Collections.Generic;
using System.Linq;
using ClientPlugins.Timelines.OutlookCalendar.Core;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Timelines;

using Group = Finkit.ManicTime.Plugins.Groups.Group;
using Activity = Finkit.ManicTime.Plugins.Activities.Activity;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookCalendarDayViewLoader : IDayViewLoader
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;

        public OutlookCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory)
        {
            _timelineEntityFactory = timelineEntityFactory;
        }

        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            // Returns at once. onLoadComplete runs on a task-pool thread, once per timeline.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                foreach (var timeline in timelinesWithTimestamps.Keys)
                {
                    // One timeline's failure gives it a null result with the exception; the other
                    // timelines still load.
                    try
                    {
                        var activities = GetEvents(_timelineEntityFactory, timeline, fromLocalTime, toLocalTime);
                        onLoadComplete(new Dictionary<Timeline, DayViewLoadResult> { { timeline, new DayViewLoadResult(activities, new Folder[0], null) } }, null);
                    }
                    catch (Exception exception)
                    {
                        onLoadComplete(new Dictionary<Timeline, DayViewLoadResult> { { timeline, null } }, exception);
                    }
                }
            });
        }

        internal static Activity[] GetEvents(ITimelineEntityFactory timelineEntityFactory, Timeline timeline, DateTime from, DateTime to)
        {
            // The cast throws for any other timeline type.
            var outlookCalendarTimeline = (OutlookCalendarTimeline)timeline;
            // Each new group and activity comes from the factory and is bound to this timeline.
            // The stored calendars are copied into a list first.
            return OutlookCalendarImporter.GetEvents(OutlookCalendarHelper.GetTimelineCalendars(outlookCalendarTimeline).ToList(), outlookCalendarTimeline.UseCategories,
                () => timelineEntityFactory.Create<Group>(timeline), () => timelineEntityFactory.Create<Activity>(timeline), from, to);
        }
    }
}
