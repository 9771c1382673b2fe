using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// A stored JSON object carried over as it is: every member is kept in Values.
    /// </summary>
    public abstract class JsonDocument
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
