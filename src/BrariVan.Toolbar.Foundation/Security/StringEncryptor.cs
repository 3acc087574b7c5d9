using System;
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Toolbar.Foundation.Security
{
    /// <summary>
    /// Protects a secret (a proxy password) for the current Windows user with DPAPI, bound to a
    /// second value (the user name): decrypting with another value fails.
    /// </summary>
    public static class StringEncryptor
    {
        public static string Encrypt(string plainText, string entropy)
        {
            var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), Encoding.UTF8.GetBytes(entropy ?? string.Empty), DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(bytes);
        }

        public static string Decrypt(string encryptedText, string entropy)
        {
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), Encoding.UTF8.GetBytes(entropy ?? string.Empty), DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
