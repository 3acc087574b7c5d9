/*
 * Stores typed values by field; the marker ties the value type to the field interface.
 */
using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization.Container
{
    public interface IDataWriteContainer
    {
        void Add<TU,TV>(IDataType<TU, TV> marker, TU field, TV value) where TU : IField;
    }
}
