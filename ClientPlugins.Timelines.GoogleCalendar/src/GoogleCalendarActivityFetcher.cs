/*
 * Yields a timeline's calendar events as activities by asking the importer for one date window at
 * a time, walking from endDate back to startDate. Every group and activity the importer builds is
 * created through the entity factory for the same timeline. The loop is an iterator, so no events
 * are fetched until the caller enumerates, and each further date is fetched only as enumeration
 * continues.
 */
using System;
using System.Collections.Generic;

using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarActivityFetcher : IActivityFetcher
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly GoogleCalendarImporter _googleCalendarImporter;
        
        public GoogleCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _googleCalendarImporter = googleCalendarImporter;
        }



        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // Passed as factories so the importer can create as many entities as it needs, each
            // tied to this timeline.
            Func<Group> groupFactory = () => _timelineEntityFactory.Create<Group>(timeline);
            Func<Activity> activityFactory = () => _timelineEntityFactory.Create<Activity>(timeline);

            // Both ends are inclusive and the order is newest first; for endDate 5 and startDate 3
            // the windows are [5,6), [4,5), [3,4), and if startDate exceeds endDate nothing is
            // yielded.
            for (var day = endDate; day >= startDate; day--)
            {
                foreach(var item in _googleCalendarImporter.GetEvents(((GoogleCalendarTimeline)timeline).ApplicationName, groupFactory, activityFactory, ((GoogleCalendarTimeline)timeline).SelectedGoogleCalendars, DateConverter.ToDateTime(day), DateConverter.ToDateTime(day + 1)))
                {
                    yield return item;
                }
            }
        }
    }
}
