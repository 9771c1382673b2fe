using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// The timer's last durations, every member kept as stored.
    /// </summary>
    public class LastTimerDurations
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
