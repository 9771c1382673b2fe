/*
 * Sends a source timeline to the helper for its plugin and gathers the target's view key, source
 * address, schema name and properties. All four outputs are seeded first, so each helper only
 * overwrites what it handles. Server changes the key and address, Skype calls the schema, Google
 * Calendar the key and properties, and the others only the properties. The result is the chosen
 * helper's flag.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
    public static class TimelinePluginsHelper
    {
        public static bool MigrateTargetValues(
            SourceTimeline sourceTimeline,
            string timelineKey,
            MigrationInfo migrationInfo,
            out string viewTimelineKey,
            out string sourceAddress,
            out string schemaName,
            out Dictionary<string, object> properties
            )
        {
            // These seeds carry through unchanged for every output a helper does not take as an
            // out argument. They also cover any plugin without a case.
            viewTimelineKey = timelineKey;
            sourceAddress = sourceTimeline.SourceAddress;
            schemaName = sourceTimeline.SchemaName;
            // Properties stay null for Server and SkypeCalls and for unhandled plugins. Callers
            // must allow for a null dictionary.
            properties = null;

            switch (sourceTimeline.Plugin)
            {
                case TimelinePluginEnum.Server:

                    // The server helper assigns viewTimelineKey null before it validates the
                    // address. A malformed or unmapped address therefore returns false with a null
                    // key.
                    return ServerTimelineHelper.MigrateTargetValues(sourceTimeline, out viewTimelineKey, out sourceAddress, migrationInfo);

                case TimelinePluginEnum.AutoTag:

                    return AutoTagTimelineHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

                case TimelinePluginEnum.SkypeCalls:

                    // Only the schema changes here. Key, address and properties keep their seeded
                    // values, and properties stays null.
                    return SkypeCallsHelper.MigrateTargetValues(out schemaName);

                case TimelinePluginEnum.GoogleCalendar:

                    // The seeded timelineKey is replaced by the key stored in the Google Calendar
                    // text data.
                    return GoogleCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out viewTimelineKey, out properties);

                case TimelinePluginEnum.Moves:

                    return MovesHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

                case TimelinePluginEnum.OutlookCalendar:

                    return OutlookCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

                case TimelinePluginEnum.ExchangeConversationHistoryCalls:

                    return ExchangeConversationHistoryCallsHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

                case TimelinePluginEnum.ExchangeCalendar:

                    return ExchangeCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

            }
            // Reached only by plugin values without a case, which migrate with the seeded values
            // and null properties.
            return true;
        }
    }
}
