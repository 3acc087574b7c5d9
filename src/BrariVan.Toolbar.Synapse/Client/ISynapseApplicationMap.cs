namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Contains the app keys registered for remote components.
    /// </summary>
    public interface ISynapseApplicationMap
    {
        /// <summary>
        /// Attempts to find the defined application key for a specific synapse component.
        /// </summary>
        /// <param name="synapseComponentId">The synapse component identifier to search for.</param>
        /// <param name="appKey">The output for the app key.</param>
        /// <returns><c>true </c> if the app key was found; otherwise <c>false</c>.</returns>
        bool TryGetApplicationKeyBySynapseComponentId(string synapseComponentId, out string appKey);
    }
}
