using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// The active tag controller's state, every member kept as stored.
    /// </summary>
    public class LastActiveTagController
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
