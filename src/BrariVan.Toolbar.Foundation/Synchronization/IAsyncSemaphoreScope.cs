/*
 * Declares a disposable semaphore scope that exposes a SemaphoreTask, which callers can await.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using log4net;

namespace BrariVan.Toolbar.Foundation.Synchronization
{
    public interface IAsyncSemaphoreScope : IDisposable
    {
        Task SemaphoreTask { get; }
    }
}
