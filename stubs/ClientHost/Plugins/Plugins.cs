// Stands in for the desktop client's plugin API: translation, entity factory and the base of activities and groups.
using System.Collections.Generic;
using Finkit.ManicTime.Plugins.Timelines;

namespace Finkit.ManicTime.Plugins
{
    public interface ITranslator
    {
        string Translate(string key);
    }

    public interface ITimelineEntityFactory
    {
        T Create<T>(Timeline timeline) where T : class, new();
    }

    public abstract class TimelineEntity
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Data => _data;

        public string NativeData0 { get; private set; }

        public void SetData(string key, object value)
        {
            _data[key] = value;
        }

        public void SetNativeData0(string value)
        {
            NativeData0 = value;
        }
    }
}
