/*
 * Reads typed values from an element's child elements or attributes through one Read method. The
 * public variants differ only in whether a missing value is an error and whether errors propagate.
 * Strict reads wrap any failure in XElementReaderException with the general message. Safe and
 * optional reads log a warning and return the caller's default instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Xml
{
    /// <summary>
    /// Reads attributes and elements from element
    /// </summary>
    public class XElementReader
    {
        private static readonly ILog Log = LogManager.GetLogger<XElementReader>();

        private readonly XElement _element;

        public XElementReader(XElement element, string genericExceptionMessage = null)
        {
            Argument.RequireNotNull(element, nameof(element));
            _element = element;
            // Without a message, e.g. element cfg gives "Exception during reading element 'cfg'.".
            GenericExceptionMessage = genericExceptionMessage ?? $"Exception during reading element '{element.Name}'.";
        }

        public string GenericExceptionMessage { get; set; }

        public T ReadElement<T>(string name, T defaultValue = default(T))
        {
            // Missing or unconvertible values always throw here, so defaultValue is never
            // returned.
            return Read(name, required: true, rethrowExceptions: true, defaultValue: defaultValue);
        }

        public T ReadAttribute<T>(string name, T defaultValue = default(T))
        {
            return Read(name, required: true, rethrowExceptions: true, defaultValue: defaultValue, readFromAttribute: true);
        }

        public T SafeReadElement<T>(string name, T defaultValue = default(T))
        {
            // Required, but a missing element is only logged as a warning before defaultValue is
            // returned.
            return Read(name, required: true, rethrowExceptions: false, defaultValue: defaultValue);
        }

        public T ReadOptionalElement<T>(string name, T defaultValue = default(T))
        {
            // A missing element returns defaultValue silently; a bad value is still logged.
            return Read(name, required: false, rethrowExceptions: false, defaultValue: defaultValue);
        }

        public T SafeReadAttribute<T>(string name, T defaultValue = default(T))
        {
            // Like ReadOptionalElement, but for an attribute.
            return Read(name, required: false, rethrowExceptions: false, defaultValue: defaultValue, readFromAttribute: true);
        }

        private T Read<T>(string name, bool required = true, bool rethrowExceptions = false, T defaultValue = default(T), bool readFromAttribute = false)
        {
            // Casting to string gives the element's text or the attribute's value, and null when
            // absent. An empty element gives "" and goes on to conversion.
            var value = readFromAttribute ?
                (string)_element.Attribute(name) :
                (string)_element.Element(name);

            try
            {
                if (value == null)
                {
                    if (required)
                    {
                        // Thrown inside the try so the catch below handles it like a conversion
                        // failure.
                        throw new KeyNotFoundException($"Key '{name}' not found.");
                    }

                    return defaultValue;
                }

                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                // Uses the type's TypeDescriptor converter, e.g. "42" becomes int 42. Number
                // parsing follows the current culture.
                return (T)converter.ConvertFrom(value);
            }
            catch (Exception e)
            {
                string message = $"Cannot read {(readFromAttribute ? "attribute" : "element")} '{name}' with value '{value}' as {typeof(T)}.";

                if (rethrowExceptions)
                {
                    // The detailed message built above is not included; the cause stays in the
                    // inner exception.
                    throw new XElementReaderException(GenericExceptionMessage, e);
                }
                else
                {
                    // Example: "Exception during reading element 'cfg'. Cannot read element 'port'
                    // with value 'x' as System.Int32. Default value '0' will be used."
                    message = (String.IsNullOrEmpty(GenericExceptionMessage) ? String.Empty : GenericExceptionMessage + " ") + message + $" Default value '{defaultValue}' will be used.";
                    Log.Warn(message);
                    return defaultValue;
                }
            }
        }
    }
}
