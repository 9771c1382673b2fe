/*
 * Parses an Outlook calendar timeline's text data and returns its calendar name and id as target
 * properties. It always succeeds.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar
{
    public static class OutlookCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var textDataObject = OutlookCalendarTextData.Create(textData);

            // Only these two entries are written. The key constants come from the OutlookCalendar
            // group.
            properties = new Dictionary<string, object>
                {
                    { Core.Constants.PluginProperties.OutlookCalendar.OutlookCalendarCalendarNameProperty, textDataObject.CalendarName },
                    { Core.Constants.PluginProperties.OutlookCalendar.OutlookCalendarCalendarIdProperty, textDataObject.CalendarId }
                };

            return true;
        }
    }
}
