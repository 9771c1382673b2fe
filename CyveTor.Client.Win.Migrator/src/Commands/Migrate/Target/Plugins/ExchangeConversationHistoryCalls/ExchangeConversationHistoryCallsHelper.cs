/*
 * Reads an Exchange conversation history calls timeline's text data and builds the target
 * timeline's property dictionary from its email and name, always returning true.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls
{
    public static class ExchangeConversationHistoryCallsHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var textDataObject = ExchangeConversationHistoryCallsTextData.Create(textData);

            // Only these two entries are written. Each value is read from the parsed object's Data
            // member.
            properties = new Dictionary<string, object>
                {
                    { Core.Constants.PluginProperties.ExchangeConversationHistoryCalls.ExchangeConversationHistoryCallsEmailProperty, textDataObject.Data.Email },
                    { Core.Constants.PluginProperties.ExchangeConversationHistoryCalls.ExchangeConversationHistoryCallsNameProperty, textDataObject.Data.Name },
                };

            return true;
        }
    }
}
