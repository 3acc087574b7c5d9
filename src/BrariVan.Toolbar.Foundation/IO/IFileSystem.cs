using System;
using System.Collections.Generic;
using System.IO;

namespace BrariVan.Toolbar.Foundation.IO
{
    /// <summary>
    /// File system operations of the toolbar. The *Safe operations log a failure and return false
    /// instead of throwing; the *AsTransaction operations leave either the old or the new state.
    /// </summary>
    public interface IFileSystem
    {
        bool FileExists(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void DeleteDirectory(string path, bool recursive);
        bool DeleteDirectorySafe(string path, bool recursive = false, bool retriesOnError = false, bool forcedRetry = false);
        void DeleteEmptySubdirectoriesSafe(string path);
        bool DeleteFileSafe(string path);

        /// <summary>
        /// Moves the directory to backupDirectory first and deletes it there, so a failure never
        /// leaves it half deleted.
        /// </summary>
        void DeleteDirectoryAsTransaction(string path, string backupDirectory);

        /// <summary>
        /// Copies into a temporary sibling of the target first, then swaps it in.
        /// </summary>
        void CopyDirectoryAsTransaction(string sourceDirectory, string targetDirectory, bool allowOverride = false);

        /// <summary>
        /// Copies the files matching searchPattern with their subdirectories. A copy error goes to
        /// exceptionHandler, which returns true to go on; without one it is thrown. With @lock,
        /// copies into the same target directory run one at a time.
        /// </summary>
        void CopyDirectory(string sourceDirectory, string targetDirectory, bool overwrite = false, bool @lock = false, Func<string, IOException, bool> exceptionHandler = null, string searchPattern = "*");
        void MoveDirectory(string sourceDirectory, string targetDirectory);
        void CopyFile(string sourceFileName, string destinationFileName, bool overwrite);
        void MoveFile(string sourceFileName, string destinationFileName, bool overwrite);
        void MoveFilesAndDirectories(IEnumerable<string> paths, string targetDirectory);
        IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);
        DirectoryInfo[] GetDirectoryInfos(string path);
        IEnumerable<DirectoryInfo> GetDirectorySiblings(string path);
        IFileInfo GetFileInfo(string path);
        IEnumerable<IFileInfo> GetFileInfos(string path, bool recursive);
        IEnumerable<FileSystemInfo> GetFileSystemInfosRecursively(string path);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        DateTime? GetFileCreationTimeUtc(string path);
        void SetFileCreationTimeUtc(string path, DateTime creationTimeUtc);
        Stream OpenFileForRead(string path);
        Stream OpenFileForWrite(string path);
        byte[] ReadAllBytes(string path);
        string ReadAllText(string path);

        /// <summary>
        /// The last count bytes of the file, or all of it when it is shorter.
        /// </summary>
        byte[] ReadLastBytes(string path, long count);
        void WriteAllBytes(string path, byte[] bytes);
        void WriteAllText(string path, string contents);
    }

    public interface IFileInfo
    {
        string FullName { get; }
        string Name { get; }
        string Extension { get; }
        long Length { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }

        /// <summary>
        /// The SHA-1 of the content, as hex.
        /// </summary>
        string GetSha1();

        void MoveTo(string destFileName);
    }
}
