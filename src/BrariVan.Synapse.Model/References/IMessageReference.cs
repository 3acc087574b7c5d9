namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Strong reference to a message
    /// </summary>
    public interface IMessageReference : IStrongReference
    {
    }
}
