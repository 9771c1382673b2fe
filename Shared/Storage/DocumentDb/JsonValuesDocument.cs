using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shared.Storage.DocumentDb
{
	/// <summary>
	/// A document whose members are all kept as they were stored.
	/// </summary>
	public abstract class JsonValuesDocument
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> Values { get; set; }
	}
}
