// Stands in for the desktop client's timeline classes and the timeline-type registry interface.
using System;
using System.Collections.Generic;
using Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager;
using Newtonsoft.Json;

namespace Finkit.ManicTime.Plugins.Timelines
{
    public interface ITimelineTypeRegistry
    {
        void RegisterTimelineType(TimelineType timelineType, bool allowMultipleInstances);

        void RegisterTimelineFactory<T>(string typeName, Func<T> factory) where T : Timeline;

        void RegisterTimelineEntityFactory<T>(string typeName, Func<T> factory) where T : class;
    }

    public static class TimelineProperties
    {
        public const string Key = "Key";
    }

    public class TimelineOwner
    {
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Properties are kept by key; a value held as text (as the host reads it from a command or a file) is read
    /// as JSON when another type is asked for.
    /// </summary>
    public class Timeline
    {
        public Timeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName)
        {
            TimelineType = timelineType;
            TimelineTypeName = typeName;
            GenericTypeName = genericTypeName;
        }

        public TimelineType TimelineType { get; }

        public string TimelineTypeName { get; set; }

        public string GenericTypeName { get; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public TimelineOwner Owner { get; } = new TimelineOwner { DisplayName = Environment.UserName };

        public string Title { get; set; }

        public TimeSpan RefreshInterval { get; set; }

        public string LastUpdateError { get; set; }

        public T GetPropertyValueOrDefault<T>(string key)
        {
            if (!Properties.TryGetValue(key, out var value) || value == null)
                return default(T);
            if (value is T typed)
                return typed;
            return JsonConvert.DeserializeObject<T>(value.ToString());
        }

        public object GetSource()
        {
            return GetPropertyValueOrDefault<string>(TimelineProperties.Key) ?? TimelineTypeName;
        }
    }

    public class TimelineType
    {
        private readonly Func<string> _getDisplayName;

        public TimelineType(PluginContext pluginContext, string name, Func<string> getDisplayName)
        {
            PluginContext = pluginContext;
            Name = name;
            _getDisplayName = getDisplayName;
        }

        public PluginContext PluginContext { get; }

        public string Name { get; }

        public string DisplayName => _getDisplayName();

        public bool AllowMultipleInstances { get; private set; }

        public TimelineType SetAllowMultipleInstances(bool allowMultipleInstances)
        {
            AllowMultipleInstances = allowMultipleInstances;
            return this;
        }
    }

    public class SourceType
    {
        private readonly Func<string> _getDisplayName;

        public SourceType(string name, Func<string> getDisplayName, int order = 0)
        {
            Name = name;
            _getDisplayName = getDisplayName;
            Order = order;
        }

        public string Name { get; }

        public string DisplayName => _getDisplayName();

        public int Order { get; }

        public string HelpTopic { get; private set; }

        public string HelpRouteId { get; private set; }

        public string Version { get; private set; }

        public Func<string> GetDescription { get; private set; }

        public Func<string> GetHelp { get; set; }

        public bool HasImportSwitch { get; private set; } = true;

        public SourceType WithHelpTopic(string helpTopic)
        {
            HelpTopic = helpTopic;
            return this;
        }

        public SourceType WithVersion(string version)
        {
            Version = version;
            return this;
        }

        public SourceType WithDescription(Func<string> getDescription, string helpRouteId = null)
        {
            GetDescription = getDescription;
            HelpRouteId = helpRouteId;
            return this;
        }

        public SourceType RemoveImportSwitch()
        {
            HasImportSwitch = false;
            return this;
        }
    }
}
