// Stand-in for Xilium.CefGlue (CEF binding): CEF's named threads and task posting. Each CefThreadId gets one
// worker thread of its own that runs the posted tasks in order; there is no native CEF behind it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xilium.CefGlue
{
    public enum CefThreadId
    {
        UI,
        FileBackground,
        FileUserVisible,
        FileUserBlocking,
        ProcessLauncher,
        IO,
        Renderer,
    }

    public abstract class CefTask
    {
        protected abstract void Execute();

        internal void Run()
        {
            Execute();
        }
    }

    public static class CefRuntime
    {
        private static readonly ConcurrentDictionary<CefThreadId, BlockingCollection<CefTask>> Queues =
            new ConcurrentDictionary<CefThreadId, BlockingCollection<CefTask>>();

        [ThreadStatic]
        private static CefThreadId? _currentThread;

        public static bool CurrentlyOn(CefThreadId threadId)
        {
            return _currentThread == threadId;
        }

        public static bool PostTask(CefThreadId threadId, CefTask task)
        {
            var queue = Queues.GetOrAdd(threadId, id =>
            {
                var tasks = new BlockingCollection<CefTask>();
                var thread = new Thread(() =>
                {
                    _currentThread = id;
                    foreach (var posted in tasks.GetConsumingEnumerable())
                    {
                        posted.Run();
                    }
                }) { IsBackground = true, Name = "Cef " + id };
                thread.Start();
                return tasks;
            });

            queue.Add(task);
            return true;
        }
    }
}
