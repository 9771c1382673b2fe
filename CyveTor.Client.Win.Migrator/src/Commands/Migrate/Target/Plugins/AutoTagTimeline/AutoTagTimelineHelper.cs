/*
 * Turns an auto-tag timeline's stored text data into a property dictionary for the migrated
 * timeline. The text is parsed once, and the parsed object supplies four fixed entries. The
 * optional entries are then added on top. The dictionary comes back through the out parameter, and
 * the selection logic in TimelinePluginsHelper hands it on as the timeline's properties.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline
{
    public static class AutoTagTimelineHelper
    {
        /// <summary>
        /// Always sets rules, actions, flags and triggered item count. Optional entries are added
        /// only when their source value is not null, so absent settings are left out rather than
        /// stored as null.
        /// </summary>
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var textDataObject = AutoTagTimelineTextData.Create(textData);

            // The triggered item count is taken from SecondAction and falls back to 30 when that
            // is null. For example, a null SecondAction stores 30, and a SecondAction of 5 stores
            // 5.
            properties = new Dictionary<string, object>
                {
                    { Core.Constants.PluginProperties.AutoTag.AutoTagTimelineRawMergedRulesProperty, textDataObject.RawMergedRules },
                    { Core.Constants.PluginProperties.AutoTag.AutoTagTimelineActionsProperty, textDataObject.Actions },
                    { Core.Constants.PluginProperties.AutoTag.AutoTagTimelineFlagsProperty, textDataObject.Flags },
                    { Core.Constants.PluginProperties.AutoTag.AutoTagTimelineNumberOfTriggeredItemsProperty, textDataObject.SecondAction ?? 30 }
                };

            if (textDataObject.FirstAction != null)
                properties[Core.Constants.PluginProperties.AutoTag.AutoTagTimelineFirstActionProperty] = textDataObject.FirstAction;

            if (textDataObject.FirstActionRulePartsToTrim != null)
                properties[Core.Constants.PluginProperties.AutoTag.AutoTagTimelineFirstActionRulePartsToTrimProperty] = textDataObject.FirstActionRulePartsToTrim;

            if (textDataObject.FirstActionTrimEmptyParts != null)
                properties[Core.Constants.PluginProperties.AutoTag.AutoTagTimelineFirstActionTrimEmptyPartsProperty] = textDataObject.FirstActionTrimEmptyParts;

            if (textDataObject.SecondActionDestinationTimelinePlugin != null)
                properties[Core.Constants.PluginProperties.AutoTag.AutoTagTimelineSecondActionPluginProperty] = textDataObject.SecondActionDestinationTimelinePlugin;

            if (textDataObject.TagReplacementType != null)
                properties[Core.Constants.PluginProperties.AutoTag.AutoTagTimelineSecondActionTagReplacementProperty] = textDataObject.TagReplacementType;

            // No step in this method returns false, so when parsing completes the caller always
            // receives true.
            return true;
        }
    }
}
