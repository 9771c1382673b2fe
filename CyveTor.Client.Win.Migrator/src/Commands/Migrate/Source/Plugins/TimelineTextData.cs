using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins
{
    /// <summary>
    /// Settings of a plugin timeline, stored as JSON in the timeline's text data.
    /// </summary>
    public abstract class TimelineTextData<T> where T : TimelineTextData<T>
    {
        public static T Create(string textData) => JsonConvert.DeserializeObject<T>(textData, JsonSettingsFactory.Create());
    }
}
