using System;
using System.Security.Cryptography;
using System.Text;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class KeyHashHelper
	{
		/// <summary>
		/// Hex SHA-1 of the key's UTF-8 bytes.
		/// </summary>
		public static string GetKeyHash(string key)
		{
			using (var sha1 = SHA1.Create())
				return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", string.Empty);
		}
	}
}
