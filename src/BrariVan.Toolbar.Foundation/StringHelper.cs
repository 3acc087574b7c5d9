/*
 * String extensions for truncation with an ellipsis, containment with a chosen comparison, centred
 * padding, CamelCase to snake_case conversion and choosing a singular or plural form. Both
 * truncation methods go through DoSubstring, which differs only in whether the ellipsis counts
 * toward maxLength.
 */
using System;
using System.Text;

namespace BrariVan.Toolbar.Foundation
{
    public static class StringHelper
    {
        private const string trimEnding = "...";
        
        public static string TruncateLongString(this string str, int maxLength)
        {
            return DoSubstring(str, maxLength, false);
        }

        private static string DoSubstring(string str, int maxLength, bool strictly)
        {
            if (str == null)
            {
                return null;
            }

            if (str.Length > maxLength)
            {
                // Non-strict mode keeps maxLength characters and then appends '...', giving
                // maxLength + 3 characters. Strict mode makes room first, so 'abcdefghij' with a
                // limit of 8 becomes 'abcde...'. In strict mode a maxLength below 3 gives a
                // negative length, and Substring throws.
                return
                    str.Substring(0, strictly ? maxLength - trimEnding.Length : maxLength) + trimEnding;
            }

            return str;
        }

        public static string TruncateLongStringStrictly(this string str, int maxLength)
        {
            return DoSubstring(str, maxLength, true);
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null source yields false, because the lifted comparison of a null int? with 0 is
            // false.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        public static string PadBoth(this string originalString, int length, char padCharacter = ' ')
        {
            // A string already at the target length comes back unchanged. A longer one goes
            // through non-strict truncation and comes back with '...' beyond that length.
            if (originalString.Length >= length)
            {
                return originalString.TruncateLongString(length);
            }

            var spaces = length - originalString.Length;
            // The left side gets the smaller half: 'ab' padded to 5 gets 1 left and 2 right,
            // giving ' ab  '.
            var padLeft = spaces / 2 + originalString.Length;
            return originalString.PadLeft(padLeft, padCharacter).PadRight(length, padCharacter);
        }

        public static string CamelCaseToSnakeCase(string camelCaseString)
        {
            var sb = new StringBuilder(camelCaseString.Length);
            foreach (var symbol in camelCaseString)
            {
                // An underscore goes before each capital except at the very start. So 'CamelCase'
                // becomes 'camel_case', and consecutive capitals split apart: 'ID' becomes 'i_d'.
                if (char.IsUpper(symbol))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('_');
                    }

                    sb.Append(char.ToLower(symbol));
                }
                else
                {
                    sb.Append(symbol);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns appropriate spelling for the count.
        /// </summary>
        /// <param name="count">Count to format.</param>
        /// <param name="normalForm">Normal form of the word. Appropriate for 1.</param>
        /// <param name="pluralForm">Plural form of the word. Appropriate for 2,..,n</param>
        public static string Pluralize(int count, string normalForm, string pluralForm)
        {
            // Zero and negative counts take the plural form.
            return count == 1 ? normalForm : pluralForm;
        }
    }
}
