/*
 * Reads an Exchange calendar timeline's text data and turns it into the property dictionary for
 * the target timeline. It copies the calendar id, email, name and calendar name, and always
 * reports success.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar
{
    public static class ExchangeCalendarHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var textDataObject = ExchangeCalendarTextData.Create(textData);

            // The email and name keys come from the conversation-history-calls constant group, so
            // they are the same keys that ExchangeConversationHistoryCallsHelper writes.
            properties = new Dictionary<string, object>
                {
                    { Core.Constants.PluginProperties.ExchangeCalendar.ExchangeCalendarCalendarIdProperty, textDataObject.Data.CalendarId },
                    { Core.Constants.PluginProperties.ExchangeConversationHistoryCalls.ExchangeConversationHistoryCallsEmailProperty, textDataObject.Data.Email },
                    { Core.Constants.PluginProperties.ExchangeConversationHistoryCalls.ExchangeConversationHistoryCallsNameProperty, textDataObject.Data.Name },
                    { Core.Constants.PluginProperties.ExchangeCalendar.ExchangeCalendarCalendarNameProperty, textDataObject.Data.CalendarName }
                };

            return true;
        }
    }
}
