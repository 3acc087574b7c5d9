namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Map containing the application keys and associate application map
    /// </summary>
    public interface IInteropApplicationMap
    {
        /// <summary>
        /// Attempts to find the defined app key for a InteropId
        /// </summary>
        /// <param name="interopId">the interop id to search for</param>
        /// <param name="appKey">the output for the app key</param>
        /// <returns><c>true</c> if found;otherwise <c>false</c></returns>
        bool TryGetAppKey(string interopId, out string appKey);
    }
}
