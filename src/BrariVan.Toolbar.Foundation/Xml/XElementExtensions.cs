using System.Xml.Linq;

namespace BrariVan.Toolbar.Foundation.Xml
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Extracts an attribute value directly from the <see cref="XElement"/>. If the value does not exist (or is an empty string if <paramref name="useDefaultForEmptyValue"/> is <c>true</c>), <paramref name="defaultValue"/> will be returned.
        /// <para>If no default is provided, the default value of <see cref="string"/> is used.</para>
        /// </summary>
        /// <param name="element">The element to extract the attribute from</param>
        /// <param name="name">The name of the attribute to extrac</param>
        /// <param name="useDefaultForEmptyValue">If <c>true</c>, <paramref name="defaultValue" /> will be returned even if an empty string is found</param>
        /// <param name="defaultValue">The value to return if the attribute does not exist</param>
        /// <returns>The attribute value of the provided element or <paramref name="defaultValue"/> if the attribute does not exist / or is empty (and <paramref name="useDefaultForEmptyValue"/> is <c>true</c>) value does not exist</returns>
        public static string GetAttributeValueOrDefault(this XElement element, string name, bool useDefaultForEmptyValue = false, string defaultValue = null)
        {
            return element.GetAttributeValueOrDefault<string>(name, useDefaultForEmptyValue, defaultValue);
        }

        /// <summary>
        /// Extracts an attribute value directly from the <see cref="XElement"/>. This is essentially a shorthand for element.Attribute(name)?.Value
        /// </summary>
        /// <param name="element">The element to extract the attribute from</param>
        /// <param name="name">The name of the attribute to extrac</param>
        /// <param name="useDefaultForEmptyValue">If <c>true</c>, <paramref name="defaultValue" /> will be returned even if an empty string is found</param>
        /// <param name="defaultValue">The value to return if the attribute does not exist, or if the value is empty and useDefaultForEmptyValue is true</param>
        /// <returns>The attribute value of the provided element or <paramref name="defaultValue"/> if the attribute does not exist / (or is empty and <paramref name="useDefaultForEmptyValue" /> is <c>true</c>)</returns>
        public static T GetAttributeValueOrDefault<T>(this XElement element, string name, bool useDefaultForEmptyValue = false, T defaultValue = default )
        {
            // A missing attribute yields null and so the default; an empty one yields the default
            // only when requested.
            var attr = element.Attribute(name);
            var attValue = attr?.Value;

            if (attValue == null || (useDefaultForEmptyValue && attValue == string.Empty))
            {
                return defaultValue;
            }

            // Uses the current culture to convert, and throws when the text does not fit T.
            return (T)System.Convert.ChangeType(attValue, typeof(T));
        }
    }
}
