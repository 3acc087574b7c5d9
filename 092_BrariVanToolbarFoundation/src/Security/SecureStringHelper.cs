using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BrariVan.Toolbar.Foundation.Security
{
    /// <summary>
    /// Moves text in and out of SecureString, and compares two of them by their content.
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Null gives null; the result is read-only.
        /// </summary>
        public static SecureString ToSecureString(this string text)
        {
            if (text == null)
            {
                return null;
            }
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Null gives null.
        /// </summary>
        public static string ToPlainString(this SecureString secure)
        {
            if (secure == null)
            {
                return null;
            }
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer, secure.Length);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Equal when both are null or both hold the same characters.
        /// </summary>
        public static bool Equals(SecureString first, SecureString second)
        {
            return string.Equals(first.ToPlainString(), second.ToPlainString(), StringComparison.Ordinal);
        }

        public static int GetHashCode(SecureString secure)
        {
            return secure.ToPlainString()?.GetHashCode() ?? 0;
        }
    }
}
