/*
 * Lists the two serialization formats; by default numbering Binary has the underlying value 0 and
 * Json has 1.
 */
namespace BrariVan.Synapse.Serialization
{
    public enum SerializationType
    {
        Binary,
        Json
    }
}
