/*
 * String and byte array helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Lazy: nothing runs until the result is enumerated. Adjacent or trailing separators give
        /// empty pieces, e.g. "a,,b," yields "a", "", "b", "", and an empty string yields one empty
        /// piece.
        /// </summary>
        public static IEnumerable<string> Split(this string str, Func<char, bool> isCharacterToSplitOn)
        {
            var startIdx = 0;

            for (var i = 0; i < str.Length; i++)
            {
                if (isCharacterToSplitOn(str[i]))
                {
                    yield return str.Substring(startIdx, i - startIdx);
                    startIdx = i + 1;
                }
            }

            yield return str.Substring(startIdx);
        }

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. { 0x0A, 0xFF } gives "0aff"; null input gives
        /// null.
        /// </summary>
        public static string ToHexString(this byte[] array)
        {
            if (array == null)
            {
                return null;
            }

            var sb = new StringBuilder(array.Length * 2);
            foreach (var b in array)
            {
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }

        public static string Trim(this string @string, int maxLength, bool markWithEllipsis = false)
        {
            if (@string == null)
            {
                return null;
            }

            if (@string.Length > maxLength)
            {
                // With the ellipsis the result still has maxLength characters, e.g. maxLength 10
                // keeps 7 characters plus "...".
                return markWithEllipsis ? (@string.Substring(0, maxLength - 3) + "...") : @string.Substring(0, maxLength);
            }

            return @string;
        }
    }
}
