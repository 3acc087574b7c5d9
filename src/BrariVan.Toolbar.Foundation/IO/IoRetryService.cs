using System;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.IO
{
    public interface IIoRetryService
    {
        /// <summary>
        /// Runs the operation on the thread pool, again after a short wait when it fails with an
        /// I/O or access error; false when the last attempt failed too.
        /// </summary>
        Task<bool> TryPerformIoOperationAsync(Action<IFileSystem> operation);
    }

    public class IoRetryService : IIoRetryService
    {
        private static readonly ILog Log = LogManager.GetLogger<IoRetryService>();
        private const int Attempts = 5;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        private readonly IFileSystem _fileSystem;

        public IoRetryService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task<bool> TryPerformIoOperationAsync(Action<IFileSystem> operation)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    await Task.Run(() => operation(_fileSystem)).ConfigureAwait(false);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    if (attempt >= Attempts)
                    {
                        Log.Warn($"I/O operation failed {attempt} times, giving up", e);
                        return false;
                    }
                    Log.Info($"I/O operation failed (attempt {attempt}), retrying: {e.Message}");
                    await Task.Delay(RetryDelay).ConfigureAwait(false);
                }
            }
        }
    }
}
