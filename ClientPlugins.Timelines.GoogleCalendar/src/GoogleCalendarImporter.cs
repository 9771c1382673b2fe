/*
 * Turns the calendar events fetched for a timeline into activities for a time window. GetEvents
 * blocks on the service's asynchronous fetch, then flattens every calendar group through the local
 * GetActivities function. That function makes one activity group per calendar and one activity per
 * kept event. All activities of a calendar share its group object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Groups;
namespace ClientPlugins.Timelines.GoogleCalendar
{
	public class GoogleCalendarImporter
	{
		private readonly GoogleCalendarService _googleCalendarService;

		public GoogleCalendarImporter(GoogleCalendarService googleCalendarService)
		{
			_googleCalendarService = googleCalendarService;
		}

		public Activity[] GetEvents(
			string timelineKey,
			Func<Group> createGroup,
			Func<Activity> createActivity,
			string[] calendarIds,
			DateTime from,
			DateTime to)
		{
			// The asynchronous fetch is waited on synchronously, so this call blocks the caller
			// until every requested calendar has returned.
			var calendarGroups = _googleCalendarService.GetCalendarEvents(timelineKey, from, to, calendarIds).GetAwaiter().GetResult();
			return calendarGroups.SelectMany(GetActivities).ToArray();

			IEnumerable<Activity> GetActivities(CalendarGroup group)
			{
				// The group is created once for each calendar group, and all activities built
				// below for it point at this instance.
				var activityGroup = createGroup();
				activityGroup.Title = group.Title;
				activityGroup.SetData(GoogleCalendarGroupData.Id, group.Id);
				activityGroup.SetData(GoogleCalendarGroupData.Color, group.Color);
				activityGroup.SetData(GoogleCalendarGroupData.CalendarIds, group.Id);

				var calendarEvents = group.CalendarEvents
					.Where(e =>
					{
						// An all-day event is kept only if its dates cover the whole window. For
						// example, with from on day 5 and to on day 6, an event from day 4 to day
						// 7 is kept. One from day 5 to day 5 is dropped.
						if (e.IsAllDay)
						{
							if (e.StartTime.Date <= from.Date && e.EndTime.Date >= to.Date)
								return true;
							return false;
						}
						return true;
					});

				return calendarEvents
					.Select(calendarEvent =>
					{
						var activity = createActivity();
						activity.SetData(GoogleCalendarActivityData.Id, calendarEvent.Id);
						// The location is appended in braces, so "Meeting" at "Room 1" becomes
						// "Meeting {Room 1}".
						activity.Title = calendarEvent.Summary + (!string.IsNullOrEmpty(calendarEvent.Location) ? $" {{{calendarEvent.Location}}}" : "");
						activity.SetData(GoogleCalendarActivityData.Description, calendarEvent.Description);
						activity.Group = activityGroup;
						if (!calendarEvent.IsAllDay)
						{
							// Timed events are clipped to the window. For example, with from 09:00
							// and to 17:00, an event from 08:00 to 10:00 becomes 09:00 to 10:00.
							activity.StartTime = calendarEvent.StartTime < from ? from : calendarEvent.StartTime;
							activity.EndTime = calendarEvent.EndTime > to ? to : calendarEvent.EndTime;
						}
						else
						{
							// A kept all-day event covers the whole window, so it spans exactly
							// from to to.
							activity.StartTime = from;
							activity.EndTime = to;
						}
						activity.IsAllDay = calendarEvent.IsAllDay;

						return activity;
					});
			}
		}
	}
}
