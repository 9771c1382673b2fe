using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Group = Finkit.ManicTime.Plugins.Groups.Group;
using Activity = Finkit.ManicTime.Plugins.Activities.Activity;

namespace ClientPlugins.Timelines.OutlookCalendar.Core
{
    public static class OutlookCalendarHelper
    {
        private const string CalendarsProperty = "Calendars";

        /// <summary>
        /// Computed once, when the type is first used.
        /// </summary>
        public static readonly int DefaultCalendarColor = OutlookGroups.ToRgbColor(8);

        public static IEnumerable<OutlookCalendarFolder> GetOutlookCalendars()
        {
            return OutlookCalendarImporter.GetAllCalendarFolders();
        }

        public static IEnumerable<OutlookCalendar> GetTimelineCalendars(OutlookCalendarTimeline timeline)
        {
            // A timeline with no stored calendars yields an empty list, never null.
            return timeline.GetPropertyValueOrDefault<List<OutlookCalendar>>(CalendarsProperty) ?? new List<OutlookCalendar>();
        }

        public static void SetTimelineCalendars(OutlookCalendarTimeline timeline, List<OutlookCalendar> calendars)
        {
            // The calendars are stored as a JSON string, not as the list object.
            timeline.Properties[CalendarsProperty] = JsonConvert.SerializeObject(calendars);
        }

        public static Activity[] GetEvents(List<OutlookCalendar> calendars, bool useCategories, Func<Group> getNewGroup, Func<Activity> getNewActivity, DateTime from, DateTime to)
        {
            return OutlookCalendarImporter.GetEvents(calendars, useCategories, getNewGroup, getNewActivity, from, to);
        }
    }
}
