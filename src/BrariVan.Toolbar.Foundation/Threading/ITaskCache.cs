/*
 * Shares one task per string key: GetOrStart hands its factory a cancellation token and a progress
 * reporter, and Find looks up a task by key.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Threading
{
    public interface ITaskCache<TResult, TProgressArg>
    {
        Task<TResult> GetOrStart(string taskKey, 
                                 System.Func<CancellationToken, System.IProgress<TProgressArg>, Task<TResult>> taskFactoryFunc,
                                 CancellationToken cancellationToken,
                                 System.IProgress<TProgressArg> progress);
        /// <summary>
        /// Takes progress before the token, the reverse of GetOrStart.
        /// </summary>
        Task<TResult> Find(string taskKey, 
                           System.IProgress<TProgressArg> progress,
                           CancellationToken cancellationToken);
    }
}
