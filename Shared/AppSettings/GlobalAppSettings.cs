using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Finkit.ManicTime.Shared.AppSettings
{
	public interface IGlobalAppSettingsSnapshot
	{
		string DataFolder { get; }
		T Get<T>(string name);
		T[] GetArrayOrNull<T>(string name);
	}

	public static class GlobalSettingsNames
	{
		public const string DatabasePath = "database.path";
		public const string DataFolder = "dataFolder";
	}

	/// <summary>
	/// Application-wide settings, kept in a JSON file when one is given. Readers take a snapshot;
	/// an updater's saved values are seen by later snapshots.
	/// </summary>
	public class GlobalAppSettings
	{
		/// <summary>
		/// Null keeps the settings in memory only.
		/// </summary>
		readonly string _filePath;
		readonly object _sync = new object();
		JObject _values;

		public GlobalAppSettings()
			: this(null)
		{
		}

		public GlobalAppSettings(string filePath)
		{
			_filePath = filePath;
			// An existing file is read once, here, and later edits to it are not seen. A missing
			// file starts empty. Text that is not a JSON object throws.
			_values = filePath != null && File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
		}

		public IGlobalAppSettingsSnapshot GetSnapshot()
		{
			// Save never changes an object it has handed out, so a snapshot keeps one consistent
			// set of values.
			lock (_sync)
				return new Snapshot(_values, _filePath);
		}

		public Task<Updater> CreateUpdaterAsync(CancellationToken cancellationToken)
		{
			// Completes at once; no asynchronous work is done.
			return Task.FromResult(new Updater(this));
		}

		void Save(IEnumerable<KeyValuePair<string, string>> changes)
		{
			lock (_sync)
			{
				// Changes are applied to a copy, which is swapped in only after the file is
				// written. A failed write therefore leaves both the values and the snapshots
				// unchanged.
				var values = (JObject)_values.DeepClone();
				foreach (var change in changes)
					values[change.Key] = change.Value;

				if (_filePath != null)
					File.WriteAllText(_filePath, values.ToString(Formatting.Indented));
				_values = values;
			}
		}

		public class Updater : IDisposable
		{
			readonly GlobalAppSettings _settings;
			/// <summary>
			/// Setting a name again overwrites the earlier pending value.
			/// </summary>
			readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

			internal Updater(GlobalAppSettings settings)
			{
				_settings = settings;
			}

			public void Set(string name, string value)
			{
				_changes[name] = value;
			}

			public Task SaveAsync(CancellationToken cancellationToken)
			{
				_settings.Save(_changes.ToArray());
				// Cleared only after the save succeeds, so a failed save keeps the changes for
				// another attempt.
				_changes.Clear();
				return Task.FromResult(true);
			}

			public void Dispose()
			{
				// Disposing drops any changes that were not saved.
				_changes.Clear();
			}
		}

		class Snapshot : IGlobalAppSettingsSnapshot
		{
			readonly JObject _values;
			readonly string _filePath;

			public Snapshot(JObject values, string filePath)
			{
				_values = values;
				_filePath = filePath;
			}

			/// <summary>
			/// Without a dataFolder setting this is the settings file's directory; for example
			/// "C:\data\new.db.settings.json" gives "C:\data". Without a file it is the current
			/// directory.
			/// </summary>
			public string DataFolder => Get<string>(GlobalSettingsNames.DataFolder) ?? Path.GetDirectoryName(Path.GetFullPath(_filePath ?? "settings.json"));

			public T Get<T>(string name)
			{
				var token = _values[name];
				// A missing name or a JSON null gives default(T).
				return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
			}

			/// <summary>
			/// A JSON array, or a text value that lists the items separated by commas.
			/// </summary>
			public T[] GetArrayOrNull<T>(string name)
			{
				var token = _values[name];
				if (token == null || token.Type == JTokenType.Null)
					return null;

				if (token.Type == JTokenType.String)
					token = new JArray(token.Value<string>().Split(',').Select(s => s.Trim()));

				return token.ToObject<T[]>();
			}
		}
	}
}
