using System.Collections.Generic;
using System.Linq;

namespace Finkit.ManicTime.Shared
{
	/// <summary>
	/// Immutable set of named settings values; With returns a changed copy.
	/// </summary>
	public class DynamicSettings
	{
		public ReadOnlyDictionary<string, object> Values { get; }

		public DynamicSettings()
			: this(Enumerable.Empty<KeyValuePair<string, object>>())
		{
		}

		public DynamicSettings(IEnumerable<KeyValuePair<string, object>> values)
		{
			Values = new ReadOnlyDictionary<string, object>(values);
		}

		public DynamicSettings With(string name, object value)
		{
			return new DynamicSettings(Values.Where(kv => kv.Key != name).Append(new KeyValuePair<string, object>(name, value)));
		}
	}
}
