namespace BrariVan.Toolbar.Foundation.Diff
{
    /// <summary>
    /// Applies a patch file to an original file and writes the result to a target file.
    /// </summary>
    public interface IDiffAlgorithm
    {
        void Decode(string originFilePath, string patchFilePath, string targetFilePath);
    }
}
