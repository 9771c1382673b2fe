using System;
using System.Security.Cryptography;
using System.Text;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public interface IStringProtector
    {
        string Protect(string value);
    }

    /// <summary>
    /// Protects strings for the current user: only the same user can read them back.
    /// </summary>
    public class DpapiStringProtector : IStringProtector
    {
        public string Protect(string value)
        {
            return value == null ? null : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }
    }
}
