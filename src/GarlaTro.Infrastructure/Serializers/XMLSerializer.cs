/*
 * Serializes to and from XML strings with XmlSerializer, caching one serializer per static type T.
 * A null instance gives an empty string, and a null or empty string gives default(T).
 * XmlSerializer's rules apply: only public members are written, and the type needs a parameterless
 * constructor.
 */
namespace GarlaTro.Infrastructure.Serializers
{
    using GarlaTro.Infrastructure.Contracts;

    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Xml.Serialization;

    internal sealed class XMLSerializer : ISerializer
    {
        /// <summary>
        /// Building an XmlSerializer is costly, so each type's instance is created once and reused;
        /// GetOrAdd keeps one per key even when threads race.
        /// </summary>
        private readonly ConcurrentDictionary<Type, XmlSerializer> _serializers =
                    new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Serializes object to the string
        /// </summary>
        /// <typeparam name="T">Serialized type</typeparam>
        /// <param name="instance">Object instance</param>
        /// <returns>String value</returns>
        public string SerializeToString<T>(T instance)
        {
            if(ReferenceEquals(instance, null))
            {
                return string.Empty;
            }

            var serializer = this.GetSerializer<T>();

            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, instance);
                // StringWriter reports UTF-16, so the XML declaration in the output names utf-16
                // encoding.
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes object from the string
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="value">String value to deserialize</param>
        /// <returns>Deserialized object</returns>
        public T DeserializeFromString< T >(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return default(T);
            }

            var serializer = this.GetSerializer<T>();

            using (var stringReader = new StringReader(value))
            {
                // Malformed XML is not caught here; XmlSerializer raises it as
                // InvalidOperationException to the caller.
                return (T)serializer.Deserialize(stringReader);
            }
        }

        private XmlSerializer GetSerializer< T >()
        {
            return this._serializers.GetOrAdd( typeof ( T ), type => new XmlSerializer( type ) );
        }
    }
}
