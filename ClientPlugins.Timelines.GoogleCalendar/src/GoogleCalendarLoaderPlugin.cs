/*
 * Wires the Google Calendar timeline into the host when the plugin is constructed. It creates one
 * calendar service rooted in the plugin's local config directory and registers it and the importer
 * as services. It then registers the timeline type, a timeline factory and an activity entity
 * factory. It also registers a view loader, a wizard view model, source-type info and an activity
 * fetcher. The source type and the timeline type are all keyed by the same name.
 */
using Finkit.ManicTime.Shared.Ioc;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Shared.Plugins;
using Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Shared.ObjectBuilding;

namespace ClientPlugins.Timelines.GoogleCalendar
{
	[Finkit.ManicTime.Shared.Plugins.Plugin]
	public class GoogleCalendarLoaderPlugin
	{
		/// <summary>
		/// Holds the same string as TimelineTypeName, so the source type and timeline type share
		/// one key.
		/// </summary>
		public const string SourceTypeName = "ManicTime/GoogleCalendar";
		public const string TimelineTypeName = "ManicTime/GoogleCalendar";

		private const string _displayNameKey = "ManicTime.Plugin.GoogleCalendar.Name";

		public GoogleCalendarLoaderPlugin(
			IServiceLocator serviceLocator,
			ITranslator translator,
			ITimelineTypeRegistry timelineTypeRegistry,
			ISourceTypeRegistry sourceTypeRegistry,
			IObjectBuilder objectBuilder,
			PluginContext pluginContext,
			IServiceRegistry serviceRegistry)
		{
			// Only this one service instance is created and registered, so every component
			// resolving it shares the same config directory.
			var googleCalendarService = new GoogleCalendarService(pluginContext.GetLocalConfigDirectory());

			serviceRegistry.RegisterInstance<GoogleCalendarService>(googleCalendarService);

			serviceRegistry.RegisterInstance<GoogleCalendarImporter>();

			var googleCalendarDayViewLoader = objectBuilder.Build<GoogleCalendarDayViewLoader>();

			var timelineType = new TimelineType(
				pluginContext,
				TimelineTypeName,
				() => translator.Translate(_displayNameKey));
			timelineTypeRegistry.RegisterTimelineType(timelineType, true);

			timelineTypeRegistry.RegisterTimelineFactory<GoogleCalendarTimeline>(
				TimelineTypeName,
				() =>
				{
					return new GoogleCalendarTimeline(
						timelineType,
						TimelineTypeName,
						t => t.GetPropertyValueOrDefault<string>(TimelineProperties.Key));
				});

			timelineTypeRegistry.RegisterTimelineEntityFactory<SingleGroupActivity>(
				TimelineTypeName,
				() => new SingleGroupActivity(null));

			sourceTypeRegistry.RegisterTimelineViewLoader(TimelineTypeName, googleCalendarDayViewLoader);

			// The wizard view model is resolved from the service locator each time the delegate is
			// called.
			sourceTypeRegistry.RegisterViewModelFunc(TimelineTypeName, serviceLocator.GetInstance<Wizard.AddGoogleCalendarTimelineViewModel>);

			sourceTypeRegistry.RegisterSourceTypeInfo(
				new SourceType(TimelineTypeName, () => translator.Translate(_displayNameKey))
					.WithDescription(
						() => translator.Translate(WebTopics.HelpAddGoogleTimeline),
						HelpRouteIds.AddGoogleTimeline));

			sourceTypeRegistry.RegisterActivityFetcher(TimelineTypeName, objectBuilder.Build<GoogleCalendarActivityFetcher>());
		}
	}
}
