/*
 * Moves text into and out of SecureString. ToPlainString copies the content into unmanaged memory
 * that is zeroed when freed and reads it back as a string. Equals and GetHashCode both work on
 * that plain copy, so equal contents give equal results.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BrariVan.Toolbar.Foundation.Security
{
    /// <summary>
    /// Converts between plain strings and SecureString, and compares SecureStrings by content.
    /// A null input gives a null result.
    /// </summary>
    public static class SecureStringHelper
    {
        public static SecureString ToSecureString(this string value)
        {
            if (value == null) return null;

            var secureString = new SecureString();
            foreach (var c in value)
            {
                secureString.AppendChar(c);
            }
            // The result is read-only, so callers cannot change it after the conversion.
            secureString.MakeReadOnly();
            return secureString;
        }

        public static string ToPlainString(this SecureString value)
        {
            if (value == null) return null;

            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                // Reads exactly Length characters from the unmanaged copy.
                return Marshal.PtrToStringUni(pointer, value.Length);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even when reading it throws.
                if (pointer != IntPtr.Zero) Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static bool Equals(SecureString left, SecureString right)
        {
            // The same instance, or both null, counts as equal; exactly one null does not.
            if (ReferenceEquals(left, right)) return true;
            if (left == null || right == null) return false;
            return string.Equals(left.ToPlainString(), right.ToPlainString(), StringComparison.Ordinal);
        }

        public static int GetHashCode(SecureString value)
        {
            // Null gives 0; otherwise the hash of the plain content, so values that are
            // Equals-equal share a hash.
            return value?.ToPlainString()?.GetHashCode() ?? 0;
        }
    }
}
