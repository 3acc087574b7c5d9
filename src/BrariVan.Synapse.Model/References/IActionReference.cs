namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Action used only to display action descriptions for user needs
    /// </summary>
    public interface IActionReference : IStrongReference
    {
        /// <summary>
        /// Action description
        /// </summary>
        string Description { get; }
    }
}
