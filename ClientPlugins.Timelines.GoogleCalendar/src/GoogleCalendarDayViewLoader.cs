/*
 * Loads events for several timelines on a background task and reports each timeline through its
 * own callback invocation. Each successful timeline is reported with the importer's events, an
 * empty folder list and no exception. A timeline whose load throws is reported with a null result
 * and that exception, and the loop goes on to the next timeline. Only the dictionary's keys are
 * used; the timestamp values are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarDayViewLoader : IDayViewLoader
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly GoogleCalendarImporter _googleCalendarImporter;

        public GoogleCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _googleCalendarImporter = googleCalendarImporter;
        }

        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            // BeginLoad returns at once; onLoadComplete runs on a thread-pool thread, and the
            // caller must handle it being invoked once per timeline.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (var timeline in timelinesWithTimestamps.Keys)
                    {
                        try
                        {
                            // Each call carries a single-entry dictionary, so results arrive one
                            // timeline at a time rather than together.
                            onLoadComplete(new[] { timeline }.ToDictionary(t => t, t => new DayViewLoadResult(_googleCalendarImporter.GetEvents(((GoogleCalendarTimeline)t).ApplicationName, () => _timelineEntityFactory.Create<Group>(timeline), () => _timelineEntityFactory.Create<Activity>(timeline), ((GoogleCalendarTimeline)t).SelectedGoogleCalendars, fromLocalTime, toLocalTime), new Folder[0], null)), null);
                        }
                        catch (Exception exception)
                        {
                            onLoadComplete(new[] { timeline }.ToDictionary(t => t, t => (DayViewLoadResult)null), exception);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Catches anything the per-timeline handling lets through, such as
                    // onLoadComplete throwing inside the inner catch; every timeline is then
                    // reported null, including ones already reported.
                    onLoadComplete(timelinesWithTimestamps.Keys.ToDictionary(t => t, t => (DayViewLoadResult)null), exception);
                }
            });
        }
    }
}
