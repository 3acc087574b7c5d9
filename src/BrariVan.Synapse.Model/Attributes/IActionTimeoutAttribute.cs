namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Overrides default action timeout defined by platform
    /// </summary> 
    public interface IActionTimeoutAttribute : IActionAttribute
    {
        /// <summary>
        /// New timeout for an action
        /// </summary>
        int TimeoutMs { get; }
    }
}
