namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Opens directories and files with whatever the operating system associates with them, rather
    /// than starting them as executables.
    /// </summary>
    public interface INonExecutableFileOpener
    {
        /// <summary>
        /// Opens directory using OS tools
        /// </summary>
        /// <param name="directoryPath"></param>
        void OpenDirectory(string directoryPath);

        /// <summary>
        /// Opens file using OS tools
        /// </summary>
        /// <param name="filePath"></param>
        void OpenFile(string filePath);

        /// <summary>
        /// Opens the file explorer with the provided file selected
        /// </summary>
        /// <param name="filePath"></param>
        void ShowFileInExplorer(string filePath);
    }
}
