/*
 * Wraps Json.NET: null or empty input deserializes to default(T), while serialization passes every
 * instance, null included, straight to JsonConvert.
 */
namespace GarlaTro.Infrastructure.Serializers
{
    using GarlaTro.Infrastructure.Contracts;

    using Newtonsoft.Json;

    internal sealed class JsonSerializer : ISerializer
    {
        public string SerializeToString<T>(T instance)
        {
            return JsonConvert.SerializeObject( instance );
        }

        public T DeserializeFromString< T >( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return default( T );
            }

            return JsonConvert.DeserializeObject< T >( value );
        }
    }
}
