namespace BrariVan.Toolbar.Foundation.Diff
{
    /// <summary>
    /// Loading of classes implementing IDiffAlgorithm interface.
    /// </summary>
    public interface IDiffAlgorithmFactory
    {
        /// <summary>
        /// Creates a DiffAlgorithm object.
        /// </summary>
        /// <param name="diffAlgorithmName">Diff algorithm name.</param>
        /// <returns>Diff algorithm object</returns>
        IDiffAlgorithm Create(string diffAlgorithmName);
    }
}
