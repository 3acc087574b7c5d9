namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attributes of an action
    /// </summary>
    public interface IActionAttribute : IAttribute
    {
    }
}
