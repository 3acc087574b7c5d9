/*
 * Serializes to and from XML strings with DataContractSerializer, keeping one serializer per type
 * in a concurrent cache so repeated calls for the same T reuse it. A null instance serializes to
 * an empty string, and a null or empty string deserializes to default(T), so the null case
 * round-trips.
 */
namespace GarlaTro.Infrastructure.Serializers
{
    using GarlaTro.Infrastructure.Contracts;

    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;

    internal sealed class DataContractXmlSerializer : ISerializer
    {
        /// <summary>
        /// Keyed by the static type argument T, not by the runtime type of the instance.
        /// </summary>
        private readonly ConcurrentDictionary< Type, DataContractSerializer > _serializers =
                    new ConcurrentDictionary< Type, DataContractSerializer >();

        public string SerializeToString< T >( T instance )
        {
            if ( ReferenceEquals( instance, null ) )
            {
                return string.Empty;
            }

            var serializer = this.GetSerializer< T >();

            using ( var stringWriter = new StringWriter() )
            {
                using ( var xmlWriter = XmlWriter.Create( stringWriter ) )
                {
                    serializer.WriteObject( xmlWriter, instance );
                    // Pushes buffered output into the StringWriter before it is read; without it
                    // the returned string could be cut short.
                    xmlWriter.Flush();

                    return stringWriter.ToString();
                }
            }
        }

        public T DeserializeFromString< T >( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return default( T );
            }

            var serializer = this.GetSerializer< T >();

            using ( var stringReader = new StringReader( value ) )
            {
                using ( var xmlReader = XmlReader.Create( stringReader ) )
                {
                    return ( T ) serializer.ReadObject( xmlReader );
                }
            }
        }

        private DataContractSerializer GetSerializer< T >()
        {
            // Under contention GetOrAdd may run the factory more than once, but only one
            // serializer is kept per type.
            return this._serializers.GetOrAdd( typeof ( T ), type => new DataContractSerializer( type ) );
        }
    }
}
