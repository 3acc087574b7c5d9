using System;
using System.IO;

namespace BrariVan.Common
{
    /// <summary>
    /// Represents contract of file system.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Checked is specified file exist.
        /// </summary>
        /// <param name="fileName">Path to file.</param>
        /// <returns><b>true</b> if file is exist, otherwise is <b>false</b>.</returns>
        bool IsFileExists(string fileName);

        /// <summary>
        /// Checked is specified directory exist.
        /// </summary>
        /// <param name="directoryName">Path to directory.</param>
        /// <returns><b>true</b> if directory is exist, otherwise is <b>false</b>.</returns>
        bool IsDirectoryExists(string directoryName);

        /// <summary>
        /// Open specified file like opened raw.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <param name="mode">Mode reading of <see cref="FileMode"/> file.</param>
        /// <param name="access">Access for reading of <see cref="FileAccess"/> file.</param>
        /// <param name="share">Share mode of <see cref="FileShare"/> file.</param>
        /// <returns><see cref="Stream"/> do reposition of file.</returns>
        Stream OpenFile(string path, FileMode mode, FileAccess access, FileShare share);

        /// <summary>
        /// Gets system temp path.
        /// </summary>
        /// <returns>Path to temp directory.</returns>
        string GetTempPath();

        /// <summary>
        /// Create specified directory.
        /// </summary>
        /// <param name="directoryName">Directory name</param>
        void CreateDirectory(string directoryName);

        /// <summary>
        /// Read specified binary file as all bytes.
        /// </summary>
        /// <param name="fileName">Path to binary file.</param>
        /// <returns>Array of <see cref="Byte"/> of specified binary file.</returns>
        byte[] ReadAllBytes(string fileName);

        /// <summary>
        /// Removed specified directory.
        /// </summary>
        /// <param name="path">Path to directory.</param>
        /// <param name="recursive">Is recursive delete.</param>
        void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// Deletes specified file.
        /// </summary>
        /// <param name="fileName">Path to file.</param>
        void DeleteFile(string fileName);

        /// <summary>
        /// Returns last write time of specified file.
        /// </summary>
        /// <param name="fileName">Path to file.</param>
        /// <returns>Last write <see cref="UtcTime"/>.</returns>
        UtcTime GetLastWriteTime(string fileName);
    }
}
