/*
 * Reads a Google Calendar timeline's text data into calendar id and name properties. It also hands
 * back the view timeline key stored in that text data, and always succeeds.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar
{
    public static class GoogleCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out string viewTimelineKey, out Dictionary<string, object> properties)
        {
            var timelineTextData = GoogleCalendarTextData.Create(textData);

            properties = new Dictionary<string, object>()
                {
                    { Core.Constants.PluginProperties.GoogleCalendar.GoolgeCalendarCalendarIdProperty, timelineTextData.CalendarId },
                    { Core.Constants.PluginProperties.GoogleCalendar.GoolgeCalendarCalendarNameProperty, timelineTextData.CalendarName },
                };

            // The key read from the text data replaces the key the caller seeded, so the target
            // view uses the stored key.
            viewTimelineKey = timelineTextData.ViewTimelineKey;

            return true;
        }
    }
}
