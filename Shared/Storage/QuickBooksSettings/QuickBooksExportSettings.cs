using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shared.Storage.QuickBooksSettings
{
	/// <summary>
	/// The QuickBooks export settings, every member kept as stored.
	/// </summary>
	public class QuickBooksExportSettings
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> Values { get; set; }
	}
}
