using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.IO
{
    public class FileSystem : IFileSystem
    {
        private static readonly ILog Log = LogManager.GetLogger<FileSystem>();
        private static readonly ConcurrentDictionary<string, object> TargetLocks = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private const int Retries = 3;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(200);

        public bool FileExists(string path) => File.Exists(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public void DeleteDirectory(string path, bool recursive) => Directory.Delete(path, recursive);

        public bool DeleteDirectorySafe(string path, bool recursive = false, bool retriesOnError = false, bool forcedRetry = false)
        {
            var attempts = retriesOnError || forcedRetry ? Retries : 1;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        if (forcedRetry && attempt > 1)
                        {
                            ClearReadOnly(path);
                        }
                        Directory.Delete(path, recursive);
                    }
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    if (attempt >= attempts)
                    {
                        Log.Warn($"Could not delete directory {path}", e);
                        return false;
                    }
                    Thread.Sleep(RetryDelay);
                }
            }
        }

        public void DeleteEmptySubdirectoriesSafe(string path)
        {
            try
            {
                foreach (var directory in Directory.EnumerateDirectories(path))
                {
                    DeleteEmptySubdirectoriesSafe(directory);
                    if (!Directory.EnumerateFileSystemEntries(directory).Any())
                    {
                        Directory.Delete(directory);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Warn($"Could not delete the empty directories under {path}", e);
            }
        }

        public bool DeleteFileSafe(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Warn($"Could not delete file {path}", e);
                return false;
            }
        }

        public void DeleteDirectoryAsTransaction(string path, string backupDirectory)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            DeleteDirectorySafe(backupDirectory, recursive: true);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(backupDirectory)));
            Directory.Move(path, backupDirectory);
            DeleteDirectorySafe(backupDirectory, recursive: true, retriesOnError: true);
        }

        public void CopyDirectoryAsTransaction(string sourceDirectory, string targetDirectory, bool allowOverride = false)
        {
            var fullTarget = Path.GetFullPath(targetDirectory);
            if (Directory.Exists(fullTarget) && !allowOverride)
            {
                throw new IOException($"Directory {fullTarget} already exists");
            }

            var staging = fullTarget + ".new";
            var backup = fullTarget + ".old";
            DeleteDirectorySafe(staging, recursive: true);
            CopyDirectory(sourceDirectory, staging, overwrite: true);
            try
            {
                if (Directory.Exists(fullTarget))
                {
                    DeleteDirectorySafe(backup, recursive: true);
                    Directory.Move(fullTarget, backup);
                }
                Directory.Move(staging, fullTarget);
            }
            catch
            {
                if (!Directory.Exists(fullTarget) && Directory.Exists(backup))
                {
                    Directory.Move(backup, fullTarget);
                }
                DeleteDirectorySafe(staging, recursive: true);
                throw;
            }
            DeleteDirectorySafe(backup, recursive: true, retriesOnError: true);
        }

        public void CopyDirectory(string sourceDirectory, string targetDirectory, bool overwrite = false, bool @lock = false, Func<string, IOException, bool> exceptionHandler = null, string searchPattern = "*")
        {
            if (!@lock)
            {
                CopyDirectoryInternal(sourceDirectory, targetDirectory, overwrite, exceptionHandler, searchPattern);
                return;
            }

            lock (TargetLocks.GetOrAdd(Path.GetFullPath(targetDirectory), _ => new object()))
            {
                CopyDirectoryInternal(sourceDirectory, targetDirectory, overwrite, exceptionHandler, searchPattern);
            }
        }

        private static void CopyDirectoryInternal(string sourceDirectory, string targetDirectory, bool overwrite, Func<string, IOException, bool> exceptionHandler, string searchPattern)
        {
            var source = Path.GetFullPath(sourceDirectory);
            Directory.CreateDirectory(targetDirectory);
            foreach (var directory in Directory.EnumerateDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(targetDirectory, directory.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
            }

            foreach (var file in Directory.EnumerateFiles(source, searchPattern, SearchOption.AllDirectories))
            {
                var target = Path.Combine(targetDirectory, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                try
                {
                    File.Copy(file, target, overwrite);
                }
                catch (IOException e) when (exceptionHandler != null && exceptionHandler(file, e))
                {
                }
            }
        }

        public void MoveDirectory(string sourceDirectory, string targetDirectory) => Directory.Move(sourceDirectory, targetDirectory);

        public void CopyFile(string sourceFileName, string destinationFileName, bool overwrite) => File.Copy(sourceFileName, destinationFileName, overwrite);

        public void MoveFile(string sourceFileName, string destinationFileName, bool overwrite)
        {
            if (overwrite && File.Exists(destinationFileName))
            {
                File.Delete(destinationFileName);
            }
            File.Move(sourceFileName, destinationFileName);
        }

        public void MoveFilesAndDirectories(IEnumerable<string> paths, string targetDirectory)
        {
            Directory.CreateDirectory(targetDirectory);
            foreach (var path in paths)
            {
                var target = Path.Combine(targetDirectory, Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
                if (Directory.Exists(path))
                {
                    Directory.Move(path, target);
                }
                else
                {
                    MoveFile(path, target, true);
                }
            }
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) => Directory.EnumerateFiles(path, searchPattern, searchOption);

        public DirectoryInfo[] GetDirectoryInfos(string path)
        {
            var directory = new DirectoryInfo(path);
            return directory.Exists ? directory.GetDirectories() : new DirectoryInfo[0];
        }

        public IEnumerable<DirectoryInfo> GetDirectorySiblings(string path)
        {
            var directory = new DirectoryInfo(path);
            return directory.Parent == null
                ? Enumerable.Empty<DirectoryInfo>()
                : GetDirectoryInfos(directory.Parent.FullName).Where(sibling => !string.Equals(sibling.FullName.TrimEnd(Path.DirectorySeparatorChar), directory.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase));
        }

        public IFileInfo GetFileInfo(string path) => new FileInfoWrapper(new FileInfo(path));

        public IEnumerable<IFileInfo> GetFileInfos(string path, bool recursive)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return Enumerable.Empty<IFileInfo>();
            }
            return directory.EnumerateFiles("*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                            .Select(file => (IFileInfo)new FileInfoWrapper(file));
        }

        public IEnumerable<FileSystemInfo> GetFileSystemInfosRecursively(string path)
        {
            var directory = new DirectoryInfo(path);
            return directory.Exists ? directory.EnumerateFileSystemInfos("*", SearchOption.AllDirectories) : Enumerable.Empty<FileSystemInfo>();
        }

        public DateTime? GetFileCreationTimeUtc(string path) => File.Exists(path) ? File.GetCreationTimeUtc(path) : (DateTime?)null;

        public void SetFileCreationTimeUtc(string path, DateTime creationTimeUtc) => File.SetCreationTimeUtc(path, creationTimeUtc);

        public Stream OpenFileForRead(string path)
        {
            try
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException ex)
            {
                throw new FileSystemIOException(path, ex);
            }
        }

        public Stream OpenFileForWrite(string path) => new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);

        public byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);

        public string ReadAllText(string path) => File.ReadAllText(path);

        public byte[] ReadLastBytes(string path, long count)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var length = Math.Min(count, stream.Length);
                stream.Seek(-length, SeekOrigin.End);
                var bytes = new byte[length];
                var read = 0;
                while (read < length)
                {
                    var chunk = stream.Read(bytes, read, (int)(length - read));
                    if (chunk == 0)
                    {
                        break;
                    }
                    read += chunk;
                }
                return bytes;
            }
        }

        public void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        private static void ClearReadOnly(string path)
        {
            foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
        }

        private sealed class FileInfoWrapper : IFileInfo
        {
            private readonly FileInfo _fileInfo;

            public FileInfoWrapper(FileInfo fileInfo)
            {
                _fileInfo = fileInfo;
            }

            public string FullName => _fileInfo.FullName;
            public string Name => _fileInfo.Name;
            public string Extension => _fileInfo.Extension;
            public long Length => _fileInfo.Length;
            public DateTime CreationTime => _fileInfo.CreationTime;
            public DateTime LastWriteTime => _fileInfo.LastWriteTime;

            public void MoveTo(string destFileName) => _fileInfo.MoveTo(destFileName);

            public string GetSha1()
            {
                using (var sha1 = SHA1.Create())
                using (var stream = _fileInfo.OpenRead())
                {
                    return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }
    }
}
