/*
 * Declares a semaphore that is entered through BeginScope, which yields a disposable scope.
 */
using System.Collections.Concurrent;
using log4net;

namespace BrariVan.Toolbar.Foundation.Synchronization
{
    public interface IAsyncSemaphore
    {
        IAsyncSemaphoreScope BeginScope();
    }
}
