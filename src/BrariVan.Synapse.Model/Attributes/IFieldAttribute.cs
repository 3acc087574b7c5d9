namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attributes of a message field
    /// </summary>
    public interface IFieldAttribute : IAttribute
    {
    }
}
