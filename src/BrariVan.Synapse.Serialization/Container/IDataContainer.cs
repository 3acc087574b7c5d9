namespace BrariVan.Synapse.Serialization.Container
{
    /// <summary>
    /// Field values of one message level, read and written by field
    /// </summary>
    public interface IDataContainer : IDataReadonlyContainer, IDataWriteContainer
    {
    }
}
