using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization.Container
{
    /// <summary>
    /// Items of a collection field, each added in a container of its own
    /// </summary>
    public interface ICollectionDataContainer : ICollectionReadonlyDataContainer, IDataWriteContainer
    {
    }

    /// <summary>
    /// Collection container whose items are values of type TV of fields of type TU
    /// </summary>
    public interface ICollectionDataContainer<TU, TV> : ICollectionDataContainer where TU : IField
    {
    }
}
