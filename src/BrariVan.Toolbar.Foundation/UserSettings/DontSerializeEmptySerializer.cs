using System;
using System.Xml.Linq;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    /// <summary>
    ///     Custom serializer for fields of type <typeparamref name="T" />. If the value of the field is null or empty it will not
    ///     be serialized at all.
    ///     By default, if we serialize a string field to XML that is null (or empty) we'll get the following attribute:
    ///     <code>field=""</code>
    ///     This isn't useful to the users of our settings files, and depending how we think about settings this an interpret
    ///     "field is an empty string" or "field is null" we'd like to leave it out if it has such a value.
    /// </summary>
    /// <remarks>
    ///     By default YAXlib does not allow us to customize the output of existing classes out of the box, but
    ///     custom serializers (<see cref="ICustomSerializer{T}" />) don't have this limitation and will accept
    ///     whatever XML we deem appropriate.
    /// </remarks>
    public abstract class DontSerializeEmptySerializer<T> : ICustomSerializer<T>
    {
        /// <summary>
        /// Must turn any attribute text, including empty, into T without throwing, because
        /// deserialization calls it before checking.
        /// </summary>
        protected abstract T FromString(string value);

        public virtual void SerializeToAttribute(T objectToSerialize, XAttribute attrToFill)
        {
            if (IsNull(objectToSerialize))
            {
                // Removing the attribute leaves it out of the XML instead of writing field="".
                attrToFill.Remove();
            }
            else
            {
                attrToFill.SetValue(objectToSerialize);
            }
        }

        public void SerializeToElement(T objectToSerialize, XElement elemToFill)
        {
            // Only attribute form is supported; using this serializer on an element or value
            // throws.
            throw new NotImplementedException();
        }

        public string SerializeToValue(T objectToSerialize)
        {
            throw new NotImplementedException();
        }

        public virtual T DeserializeFromAttribute(XAttribute attrib)
        {
            var attrValue = attrib.Value;
            // Converts twice; an empty value yields default(T).
            if (!IsNull(FromString(attrValue)))
            {
                return FromString(attrValue);
            }

            return default(T);
        }

        public T DeserializeFromElement(XElement element)
        {
            throw new NotImplementedException();
        }

        public T DeserializeFromValue(string value)
        {
            throw new NotImplementedException();
        }

        protected virtual bool IsNull(T value)
        {
            return value == null;
        }
    }
}
