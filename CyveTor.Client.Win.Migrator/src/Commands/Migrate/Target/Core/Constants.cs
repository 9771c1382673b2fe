namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>
    /// Keys of the view timeline properties that the timeline plugins read, and schema names.
    /// </summary>
    public static class Constants
    {
        public static class PluginProperties
        {
            public static class AutoTag
            {
                /// <summary>
                /// The plugins read properties by these string values. A constant can be renamed
                /// freely, but changing a value makes the plugins look under a different key.
                /// </summary>
                public const string AutoTagTimelineRawMergedRulesProperty = "AutoTagTimelineRawMergedRules";
                public const string AutoTagTimelineActionsProperty = "AutoTagTimelineActions";
                public const string AutoTagTimelineFlagsProperty = "AutoTagTimelineFlags";
                public const string AutoTagTimelineNumberOfTriggeredItemsProperty = "AutoTagTimelineNumberOfTriggeredItems";
                public const string AutoTagTimelineFirstActionProperty = "AutoTagTimelineFirstAction";
                public const string AutoTagTimelineFirstActionRulePartsToTrimProperty = "AutoTagTimelineFirstActionRulePartsToTrim";
                public const string AutoTagTimelineFirstActionTrimEmptyPartsProperty = "AutoTagTimelineFirstActionTrimEmptyParts";
                public const string AutoTagTimelineSecondActionPluginProperty = "AutoTagTimelineSecondActionPlugin";
                public const string AutoTagTimelineSecondActionTagReplacementProperty = "AutoTagTimelineSecondActionTagReplacement";
            }

            public static class ExchangeCalendar
            {
                /// <summary>
                /// The value leaves out the doubled "Calendar" that appears in the constant's name.
                /// </summary>
                public const string ExchangeCalendarCalendarIdProperty = "ExchangeCalendarId";
                public const string ExchangeCalendarCalendarNameProperty = "ExchangeCalendarName";
            }

            public static class ExchangeConversationHistoryCalls
            {
                /// <summary>
                /// The email is stored under "Username", so the value does not follow the naming
                /// pattern of the other keys.
                /// </summary>
                public const string ExchangeConversationHistoryCallsEmailProperty = "Username";
                public const string ExchangeConversationHistoryCallsNameProperty = "ExchangeName";
            }

            public static class GoogleCalendar
            {
                public const string GoolgeCalendarCalendarIdProperty = "GoogleCalendarId";
                public const string GoolgeCalendarCalendarNameProperty = "GoogleCalendarName";
            }

            public static class Moves
            {
                public const string MovesUserIdProperty = "MovesUserId";
                public const string MovesNameProperty = "MovesName";
            }

            public static class OutlookCalendar
            {
                public const string OutlookCalendarCalendarIdProperty = "OutlookCalendarId";
                public const string OutlookCalendarCalendarNameProperty = "OutlookCalendarName";
            }
        }

        public static class Databases
        {
            public static class ManicTimeDatabaseSchemaNames
            {
                /// <summary>
                /// Timelines whose schema name is "Generic" get a schema whose type and table names
                /// are both "Generic", because GetSchema matches no built-in schema for it.
                /// </summary>
                public const string StandardTimelineSchemaName = "Generic";
            }
        }
    }
}
