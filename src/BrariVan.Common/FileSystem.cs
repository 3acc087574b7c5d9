namespace BrariVan.Common
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    #endregion

    /// <summary>
    ///   Represents a wrapper around <see cref="File" />
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Indicates whether file with specified name exists
        /// </summary>
        /// <param name="fileName">File name to check</param>
        /// <returns>True if file exists</returns>
        public bool IsFileExists(string fileName)
        {
            // Returns false rather than throwing for a null, empty or invalid path, and also when
            // the caller lacks permission to read it.
            return File.Exists(fileName);
        }

        /// <summary>
        /// Indicates whether directory with specified name exists
        /// </summary>
        /// <param name="directoryName">Directory name to check</param>
        /// <returns>True if directory exists</returns>
        public bool IsDirectoryExists(string directoryName)
        {
            // Like File.Exists, this returns false instead of throwing on a bad path or on denied
            // access.
            return Directory.Exists(directoryName);
        }

        /// <summary>
        /// Opens a file stream
        /// </summary>
        /// <param name="path">Path of the file to open</param>
        /// <param name="mode">Open mode</param>
        /// <param name="access">Access mode</param>
        /// <param name="share">Share mode</param>
        /// <returns>Opened stream</returns>
        public Stream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // The caller owns the returned stream and must dispose it; the share mode governs what
            // other handles may open the file meanwhile.
            return File.Open(path, mode, access, share);
        }

        /// <summary>
        /// Gets folder path for temporary files
        /// </summary>
        /// <returns>Temporary folder path</returns>
        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Creates directory
        /// </summary>
        /// <param name="directoryName">Directory path to create</param>
        public void CreateDirectory(string directoryName)
        {
            // Does nothing if the directory already exists, and creates any missing parent
            // directories.
            Directory.CreateDirectory(directoryName);
        }

        /// <summary>
        /// Reads all bytes of the specified file
        /// </summary>
        /// <param name="fileName">File path to read</param>
        /// <returns>Bytes array</returns>
        public byte[] ReadAllBytes(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Deletes specified directory
        /// </summary>
        /// <param name="path">Directory path to delete</param>
        /// <param name="recursive">Whether to delete contents too</param>
        public void DeleteDirectory(string path, bool recursive)
        {
            // With recursive false this throws if the directory is not empty.
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Deletes specified file
        /// </summary>
        /// <param name="fileName">File path to delete</param>
        public void DeleteFile(string fileName)
        {
            // No exception is raised when the file does not exist; a missing directory in the path
            // still throws.
            File.Delete(fileName);
        }

        /// <summary>
        /// Gets time the file was last written to.
        /// </summary>
        /// <param name="fileName">File path.</param>
        /// <returns>Time the file was last written to.</returns>
        public UtcTime GetLastWriteTime(string fileName)
        {
            // File.GetLastWriteTimeUtc already returns UTC, so the value is only tagged, not
            // converted.
            return UtcTime.AssumeUtc(File.GetLastWriteTimeUtc(fileName));
        }
    }
}
