/*
 * Converts a field name to camel case by lower-casing only its first character, so "OrderId"
 * becomes "orderId".
 */
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal static class JsonFieldNameHelper
    {
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public static string Normalize(string fieldName)
        {
            // Requires a non-null, non-empty name, since index 0 is read.
            if (!char.IsUpper(fieldName, 0))
            {
                return fieldName;
            }

            var firstChar = char.ToLower(fieldName[0]);
            var remainder = fieldName.Substring(1, fieldName.Length - 1);

            return firstChar + remainder;
        }
    }
}
