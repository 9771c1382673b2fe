/*
 * Registers the Exchange calendar timeline with the host. The constructor declares a timeline type
 * and then binds six things to the same type key: a timeline factory, an entity factory, a
 * day-view loader, a wizard view model, source type metadata and an activity fetcher. All the work
 * happens in the constructor, so the registrations exist as soon as the host builds the plugin.
 * Afterwards the class keeps only the translator, which the name lambdas use.
 */
using System;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.ObjectBuilding;
using Finkit.ManicTime.Shared.Plugins;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    [Plugin]
    public class ExchangeCalendarLoaderPlugin
    {
        /// <summary>
        /// Kept in a field because the name lambdas below may run after construction, whenever the
        /// registry reads a display name.
        /// </summary>
        private readonly Finkit.ManicTime.Plugins.ITranslator _translator;
        /// <summary>
        /// The source type description below passes this same key as a literal, so the name and the
        /// description translate to the same text.
        /// </summary>
        private const string ExchangeCalendarName = "CyveTor.Plugin.ExchangeCalendar.Name";

        public ExchangeCalendarLoaderPlugin(Finkit.ManicTime.Shared.Ioc.IServiceLocator serviceLocator, Finkit.ManicTime.Plugins.ITranslator translator, Finkit.ManicTime.Plugins.Timelines.ITimelineTypeRegistry timelineTypeRegistry, Finkit.ManicTime.Client.ActivityTimelines.ISourceTypeRegistry sourceTypeRegistry, Finkit.ManicTime.Shared.ObjectBuilding.IObjectBuilder objectBuilder, Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager.PluginContext pluginContext)
        {
            _translator = translator;
            // The type key "CyveTor/ExchangeCalendar" is repeated literally in every registration
            // below and must match in all of them, and ExchangeCalendarLoaderPluginConstants holds
            // the same value. Multiple instances are allowed, so a user can add one timeline per
            // Exchange account.
            var timelineType = new Finkit.ManicTime.Plugins.Timelines.TimelineType(pluginContext, "CyveTor/ExchangeCalendar", () => _translator.Translate(ExchangeCalendarName)).SetAllowMultipleInstances(true);
            timelineTypeRegistry.RegisterTimelineType(timelineType, true);
            // Built once here, so the single loader instance created now is the one handed to the
            // registry below.
            var exchangeCalendarDayViewLoader = objectBuilder.Build<ExchangeCalendarDayViewLoader>();
            // Each new timeline gets the type created above, and its default display name is the
            // owner's display name with surrounding whitespace trimmed.
            timelineTypeRegistry.RegisterTimelineFactory<ExchangeCalendarTimeline>("CyveTor/ExchangeCalendar", () => new ExchangeCalendarTimeline(timelineType, "CyveTor/ExchangeCalendar", "CyveTor/ExchangeCalendar", x => x.Owner.DisplayName.Trim()));
            // Each entity of this timeline is a SingleGroupActivity created with a null argument.
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/ExchangeCalendar", () => new SingleGroupActivity(null));
            sourceTypeRegistry.RegisterTimelineViewLoader("CyveTor/ExchangeCalendar", exchangeCalendarDayViewLoader);
            // The wizard view model is resolved from the service locator only when the registry
            // invokes this func, not at registration.
            sourceTypeRegistry.RegisterViewModelFunc("CyveTor/ExchangeCalendar", () => serviceLocator.GetInstance<Wizard.AddExchangeCalendarSourceTimelineViewModel>());
            // The name and description are passed as lambdas, so they are translated each time
            // they are read rather than once here.
            sourceTypeRegistry.RegisterSourceTypeInfo(new Finkit.ManicTime.Plugins.Timelines.SourceType("CyveTor/ExchangeCalendar", () => _translator.Translate(ExchangeCalendarName), 6)
                .WithHelpTopic(Finkit.ManicTime.Common.WebTopics.HelpAddExchangeTimeline)
                .WithVersion("v3")
                .WithDescription(() => translator.Translate("CyveTor.Plugin.ExchangeCalendar.Name")));
            // Like the day-view loader, the fetcher is built once through the object builder, and
            // that single instance is registered.
            sourceTypeRegistry.RegisterActivityFetcher("CyveTor/ExchangeCalendar", objectBuilder.Build<ExchangeCalendarActivityFetcher>());
        }
    }

    /// <summary>
    /// Both constants hold the same string as the literal key in the plugin constructor, so
    /// changing one without the others would split the registrations across two keys.
    /// </summary>
    public class ExchangeCalendarLoaderPluginConstants
    {
        public const string SourceTypeName = "CyveTor/ExchangeCalendar";

        public const string TimelineTypeName = "CyveTor/ExchangeCalendar";
    }
}
