/*
 * Maps hashed computer-usage keys back to their prefixed display keys and short names. Each public
 * key comes from ComputerUsageDiscovery.GetKey, and _keyHashesReverse re-keys those results by
 * KeyHashHelper.GetKeyHash. A lookup therefore runs hash, then display key, then name: the hash of
 * Active's key gives Prefix + "Active" and then "Active".
 */
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Shared.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class ComputerUsageKeys
	{
		private const string Prefix = "ManicTime/";
		private const string ActiveDisplayKey = Prefix + "Active";
		private const string AwayDisplayKey = Prefix + "Away";
		private const string SessionLockedDisplayKey = Prefix + "SessionLocked";
		private const string PowerOffDisplayKey = Prefix + "PowerOff";

		public static readonly string Active = ComputerUsageDiscovery.GetKey(ActiveDisplayKey);
		public static readonly string Away = ComputerUsageDiscovery.GetKey(AwayDisplayKey);
		public static readonly string SessionLocked = ComputerUsageDiscovery.GetKey(SessionLockedDisplayKey);
		public static readonly string PowerOff = ComputerUsageDiscovery.GetKey(PowerOffDisplayKey);

		/// <summary>
		/// Static fields initialise in textual order, so this table must stay below Active through
		/// PowerOff; placed above them its keys would still be null and the add would throw.
		/// </summary>
		private static readonly Dictionary<string, string> _keyHashes = new Dictionary<string, string>
		{
			{Active, ActiveDisplayKey},
			{Away, AwayDisplayKey},
			{SessionLocked, SessionLockedDisplayKey},
			{PowerOff, PowerOffDisplayKey}
		};

		private static readonly Dictionary<string, string> _keyHashesDisplay = new Dictionary<string, string>
		{
			{ActiveDisplayKey, "Active"},
			{AwayDisplayKey, "Away"},
			{SessionLockedDisplayKey, "SessionLocked"},
			{PowerOffDisplayKey, "PowerOff"},
		};

		/// <summary>
		/// ToDictionary throws if two keys hash to the same value, which would fail the type's
		/// initialisation.
		/// </summary>
		private static readonly Dictionary<string, string> _keyHashesReverse = _keyHashes.ToDictionary(kvp => GetKeyHashFromKey(kvp.Key), kvp => kvp.Value);

		public static string GetDisplayKeyFromKeyHash(string keyHash)
		{
			string displayKey;
			// An unknown hash leaves displayKey null, and null is returned; a null keyHash throws
			// instead.
			_keyHashesReverse.TryGetValue(keyHash, out displayKey);
			return displayKey;
		}

		public static string GetDisplayNameFromKeyHash(string keyHash)
		{
			var key = GetDisplayKeyFromKeyHash(keyHash);

			// The null check matters because a dictionary lookup with a null key throws.
			return key is null ? null : _keyHashesDisplay.GetValueOrDefault(key);
		}

		public static string GetKeyHashFromKey(string key) => KeyHashHelper.GetKeyHash(key);
	}
}
