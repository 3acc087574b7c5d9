using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization.Container
{
    /// <summary>
    /// Marker that pairs a field interface with the type of its value (see <see cref="DataTypes"/>)
    /// </summary>
    public interface IDataType<TU, TV> where TU : IField
    {
    }
}
