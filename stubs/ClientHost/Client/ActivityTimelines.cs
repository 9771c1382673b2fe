// Stands in for the desktop client's registries of timeline types and source types, kept in memory.
using System;
using System.Collections.Generic;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Timelines;

namespace Finkit.ManicTime.Client.ActivityTimelines
{
    public interface ISourceTypeRegistry
    {
        void RegisterTimelineViewLoader(string typeName, IDayViewLoader loader);

        void RegisterViewModelFunc(string typeName, Func<WizardModel<TimelineEditorWizardState>> createViewModel);

        void RegisterSourceTypeInfo(SourceType sourceType, ITranslator translator = null, Func<string> getHelp = null);

        void RegisterActivityFetcher(string typeName, IActivityFetcher fetcher);
    }

    public class SourceTypeRegistry : ISourceTypeRegistry
    {
        public Dictionary<string, IDayViewLoader> Loaders { get; } = new Dictionary<string, IDayViewLoader>();

        public Dictionary<string, Func<WizardModel<TimelineEditorWizardState>>> ViewModelFuncs { get; } = new Dictionary<string, Func<WizardModel<TimelineEditorWizardState>>>();

        public Dictionary<string, SourceType> SourceTypes { get; } = new Dictionary<string, SourceType>();

        public Dictionary<string, IActivityFetcher> Fetchers { get; } = new Dictionary<string, IActivityFetcher>();

        public void RegisterTimelineViewLoader(string typeName, IDayViewLoader loader)
        {
            Loaders[typeName] = loader;
        }

        public void RegisterViewModelFunc(string typeName, Func<WizardModel<TimelineEditorWizardState>> createViewModel)
        {
            ViewModelFuncs[typeName] = createViewModel;
        }

        public void RegisterSourceTypeInfo(SourceType sourceType, ITranslator translator = null, Func<string> getHelp = null)
        {
            if (getHelp != null)
                sourceType.GetHelp = getHelp;
            SourceTypes[sourceType.Name] = sourceType;
        }

        public void RegisterActivityFetcher(string typeName, IActivityFetcher fetcher)
        {
            Fetchers[typeName] = fetcher;
        }
    }

    public class TimelineTypeRegistry : ITimelineTypeRegistry, ITimelineFactory, ITimelineEntityFactory
    {
        public Dictionary<string, TimelineType> TimelineTypes { get; } = new Dictionary<string, TimelineType>();

        public Dictionary<string, Func<Timeline>> TimelineFactories { get; } = new Dictionary<string, Func<Timeline>>();

        public Dictionary<string, Func<object>> EntityFactories { get; } = new Dictionary<string, Func<object>>();

        public void RegisterTimelineType(TimelineType timelineType, bool allowMultipleInstances)
        {
            TimelineTypes[timelineType.Name] = timelineType.SetAllowMultipleInstances(allowMultipleInstances);
        }

        public void RegisterTimelineFactory<T>(string typeName, Func<T> factory) where T : Timeline
        {
            TimelineFactories[typeName] = factory;
        }

        public void RegisterTimelineEntityFactory<T>(string typeName, Func<T> factory) where T : class
        {
            EntityFactories[typeName] = factory;
        }

        public Timeline CreateTimeline(string typeName, string name)
        {
            if (!TimelineFactories.TryGetValue(typeName, out var factory))
                throw new InvalidOperationException("No timeline factory is registered for " + typeName + ".");
            var timeline = factory();
            timeline.Title = name;
            return timeline;
        }

        /// <summary>
        /// The timeline type's registered entity factory makes the entities of the kind it returns; other kinds are
        /// made plain.
        /// </summary>
        public T Create<T>(Timeline timeline) where T : class, new()
        {
            if (EntityFactories.TryGetValue(timeline.TimelineTypeName, out var factory) && factory() is T entity)
                return entity;
            return new T();
        }
    }
}
