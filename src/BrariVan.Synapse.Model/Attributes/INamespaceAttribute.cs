namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attributes of a namespace
    /// </summary>
    public interface INamespaceAttribute : IAttribute
    {
    }
}
