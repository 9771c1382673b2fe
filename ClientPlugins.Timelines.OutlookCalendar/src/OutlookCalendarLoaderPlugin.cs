/*
 * Registers the Outlook calendar source and timeline with ManicTime when the plugin is constructed
 * through dependency injection. Every registration uses the same key, SourceTypeName. That covers
 * the timeline type and its factory, the activity entity factory, the day view loader, the
 * add-source view model, the source type info with help text, and the activity fetcher.
 */
using ClientPlugins.Timelines.OutlookCalendar.Wizard;
using Finkit.ManicTime.Client;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.ObjectBuilding;
using Finkit.ManicTime.Shared.Plugins;
using Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    [Plugin]
    public class OutlookCalendarLoaderPlugin
    {
        /// <summary>
        /// Both constants hold the same value, so either one matches the key used by the
        /// registrations below.
        /// </summary>
        public const string SourceTypeName = "ManicTime/OutlookCalendar";
        public const string TimelineTypeName = "ManicTime/OutlookCalendar";
        private readonly ITranslator _translator;

        /// <summary>
        /// The timeline type's name translates this same key written out as a literal, so renaming
        /// the key means updating both places.
        /// </summary>
        private const string nameKey = "ManicTime.Plugin.OutlookCalendar.Name";

        public OutlookCalendarLoaderPlugin(
            Finkit.ManicTime.Shared.Ioc.IServiceLocator serviceLocator,
            ITranslator translator,
            ITimelineTypeRegistry timelineTypeRegistry,
            ISourceTypeRegistry sourceTypeRegistry,
            IObjectBuilder objectBuilder,
            PluginContext pluginContext)
        {
            _translator = translator;

            // Built before registration because the same loader instance is passed to
            // RegisterTimelineViewLoader below.
            var dayViewLoader = objectBuilder.Build<OutlookCalendarDayViewLoader>();

            // The name is passed as a function, so translation happens when the name is read
            // rather than at registration.
            var timelineType = new TimelineType(pluginContext, SourceTypeName, () => translator.Translate("ManicTime.Plugin.OutlookCalendar.Name"));
            timelineTypeRegistry.RegisterTimelineType(timelineType, true);

            timelineTypeRegistry.RegisterTimelineFactory(SourceTypeName, () => new OutlookCalendarTimeline(
                timelineType, SourceTypeName, x => x.GetSource().ToString()));

            timelineTypeRegistry.RegisterTimelineEntityFactory<SingleGroupActivity>(SourceTypeName, () => new SingleGroupActivity(null));

            sourceTypeRegistry.RegisterTimelineViewLoader(SourceTypeName, dayViewLoader);
            // Passing a method group defers the service-locator lookup until the registry invokes
            // the function.
            sourceTypeRegistry.RegisterViewModelFunc(SourceTypeName, serviceLocator.GetInstance<AddOutlookCalendarSourceTimelineViewModel>);
            sourceTypeRegistry.RegisterSourceTypeInfo(
                new SourceType(SourceTypeName, () => translator.Translate(nameKey), 4)
                    .WithHelpTopic(WebTopics.HelpAddOutlookTimeline)
                    .RemoveImportSwitch(),
                translator,
                () => translator.Translate("ManicTime.Plugin.OutlookCalendar.Help"));
            sourceTypeRegistry.RegisterActivityFetcher(SourceTypeName, objectBuilder.Build<OutlookCalendarActivityFetcher>());

        }
    }
}
