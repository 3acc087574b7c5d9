/*
 * Uses the presence of a named file in a root folder as a lock between processes. TryLock creates
 * the file only when it is absent and returns a token that closes the stream and deletes the file.
 * Unlock deletes the file whenever it exists. The root folder is the app data directory, or else
 * the log directory, or else an empty path that resolves against the current directory.
 */
namespace GarlaTro.UI.Windows
{
    using System;
    using System.IO;
    using System.Reactive.Disposables;

    using Common.Logging;

    using BrariVan.Common;

    internal sealed class LockFileService : ILockFileService
    {
        private static readonly ILog Log = LogManager.GetLogger<LockFileService>();

        private readonly string _rootFolder;

        public LockFileService(string appDataDirectory, string logDirectory)
        {
            // For example, a null appDataDirectory with logDirectory "C:\logs" gives "C:\logs"; if
            // both are null, the root is empty.
            _rootFolder = string.IsNullOrEmpty(appDataDirectory) ? logDirectory ?? String.Empty : appDataDirectory;
        }

        public bool TryLock(string lockId, out IDisposable lockToken)
        {
            Guard.ArgumentIsNotEmpty(lockId, "lockId");

            string fileName = Path.Combine(_rootFolder, lockId);
            lockToken = null;

            try
            {
                // An existing file makes TryLock return false without an error.
                if (!File.Exists(fileName))
                {
                    // An empty root means a relative path, so there is no folder to create.
                    if (!string.IsNullOrEmpty(_rootFolder) && !Directory.Exists(_rootFolder))
                    {
                        Directory.CreateDirectory(_rootFolder);
                    }

                    // The stream stays open for the lifetime of the token.
                    var fileStream = File.Create(fileName);
                    // The stream is listed first so it is closed before the delete runs; an open
                    // handle could block deleting the file.
                    lockToken = new CompositeDisposable(
                        fileStream,
                        Disposable.Create(() => DeleteFileSafe(fileName)));
                    return true;
                }
            }
            catch (IOException ioEx)
            {
                // Only IOException is caught here; other exceptions, such as
                // UnauthorizedAccessException, reach the caller.
                Log.ErrorFormat("Error creating file {0}", ioEx, fileName);
            }

            return false;
        }

        /// <summary>
        /// Delete failures are logged and swallowed, so releasing a lock never throws an
        /// IOException.
        /// </summary>
        private static void DeleteFileSafe(string fileName)
        {
            try
            {
                File.Delete(fileName);
            }
            catch (IOException ex)
            {
                Log.ErrorFormat("Error deleting file {0}", ex, fileName);
            }
        }

        public bool Unlock(string lockId)
        {
            Guard.ArgumentIsNotEmpty(lockId, "lockId");

            string fileName = Path.Combine(_rootFolder, lockId);
            if (File.Exists(fileName))
            {
                DeleteFileSafe(fileName);
                // The method returns true whenever the file existed, even if the delete failed and
                // was only logged.
                return true;
            }

            return false;
        }
    }
}
