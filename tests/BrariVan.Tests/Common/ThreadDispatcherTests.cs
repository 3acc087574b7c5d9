using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.ThreadDispatchers;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The background dispatchers that run the library's work off the calling thread.
    /// </summary>
    public class ThreadDispatcherTests
    {
        [Fact]
        public void SynchroniousDispatch_ReturnsWhenTheActionThrowsOnAnotherThread()
        {
            var dispatcher = new BackgroundThreadDispatcher(TaskScheduler.Default);

            var call = Task.Run(() => dispatcher.SynchroniousDispatch(() => throw new InvalidOperationException("fails"), "failing action"));

            Assert.True(call.Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
