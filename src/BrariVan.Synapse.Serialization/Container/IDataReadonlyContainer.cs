/*
 * Reads typed values by field, with the DataTypes marker fixing the type of the returned value.
 */
using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization.Container
{
    public interface IDataReadonlyContainer
    {
        TV Get<TU,TV>(IDataType<TU, TV> marker, TU field) where TU : IField;
    }
}
