/*
 * Gives the web-site and file document types the same hash-to-name mapping as for computer usage.
 * Public keys come from DocumentUtil.GetKey, and the reverse table resolves their hashes to the
 * raw type string and then to "WebSites" or "Files".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Finkit.ManicTime.Shared.DocumentTracking;
using Finkit.ManicTime.Shared.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class DocumentFolderKeys
	{
		private static readonly string _webSites = DocumentTypes.WebSite;
		private static readonly string _files = DocumentTypes.File;

		public static readonly string WebSites = DocumentUtil.GetKey(_webSites);
		public static readonly string Files = DocumentUtil.GetKey(_files);

		/// <summary>
		/// Must stay below WebSites and Files, since static fields initialise in textual order and
		/// null keys would throw here.
		/// </summary>
		private static readonly Dictionary<string, string> _keyHashes = new Dictionary<string, string>
		{
			{WebSites, _webSites},
			{Files, _files}
		};

		private static readonly Dictionary<string, string> _keyHashesDisplay = new Dictionary<string, string>
		{
			{_webSites, "WebSites"},
			{_files, "Files"},
		};

		/// <summary>
		/// Duplicate hashes would make ToDictionary throw during type initialisation.
		/// </summary>
		private static readonly Dictionary<string, string> _keyHashesReverse = _keyHashes.ToDictionary(kvp => GetKeyHashFromKey(kvp.Key), kvp => kvp.Value);

		public static string GetDisplayKeyFromKeyHash(string keyHash)
		{
			string displayKey;
			// Returns null for a hash that matches neither type.
			_keyHashesReverse.TryGetValue(keyHash, out displayKey);
			return displayKey;
		}

		public static string GetDisplayNameFromKeyHash(string keyHash)
		{
			var key = GetDisplayKeyFromKeyHash(keyHash);

			return key is null ? null : _keyHashesDisplay.GetValueOrDefault(key);
		}

		public static string GetKeyHashFromKey(string key) => KeyHashHelper.GetKeyHash(key);
	}
}
