/*
 * Checks SubProcessCreator.CreateAndWaitForInitialize. It hands a wait-handle name to the start
 * callback, and its task completes with the returned process once that name is marked initialized,
 * or fails when the process exits first. StartedProcess reports its exit through a
 * TaskCompletionSource that Exit or Kill completes. TimeoutAfterSeconds bounds every wait to 10
 * seconds, so a hang fails the test instead of blocking it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Processes;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class SubProcessTests
    {
        [Fact]
        public async Task Creator_completes_once_the_subprocess_marks_itself_initialized()
        {
            var process = new StartedProcess();
            string passedName = null;

            var created = await new SubProcessCreator().CreateAndWaitForInitialize(waitHandlerName =>
            {
                passedName = waitHandlerName;
                // What the subprocess does at the end of its start, with the argument it was given.
                Task.Run(() => new SubProcessInitializeMarker(new[] { "host.exe", "/WaitHandler=" + waitHandlerName }).MarkAsInitialized());
                // The callback returns before the marker may have run on the pool thread, so the
                // creator has to wait for the mark, not for the callback.
                return Task.FromResult<IProcess>(process);
            }).TimeoutAfterSeconds(10);

            Assert.Same(process, created);
            Assert.False(string.IsNullOrEmpty(passedName));
        }

        [Fact]
        public async Task Creator_fails_when_the_subprocess_exits_before_it_is_initialized()
        {
            var process = new StartedProcess();

            var creation = new SubProcessCreator().CreateAndWaitForInitialize(_ =>
            {
                // The process has already exited with code 3 when the creator receives it, so no
                // mark can come.
                process.Exit(3);
                return Task.FromResult<IProcess>(process);
            });

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => creation.TimeoutAfterSeconds(10));
            // The failure message carries the exit code, here 3.
            Assert.Contains("exited with code 3", error.Message);
        }

        private sealed class StartedProcess : IProcess
        {
            /// <summary>
            /// Completes once: a later Exit keeps the first result in the task but still overwrites
            /// ExitCode.
            /// </summary>
            private readonly TaskCompletionSource<int> _exit = new TaskCompletionSource<int>();

            public void Exit(int code)
            {
                ExitCode = code;
                _exit.TrySetResult(code);
            }

            /// <summary>
            /// Subscriptions are ignored, so the exit is seen only through HasExited and
            /// WaitForExit.
            /// </summary>
            public event EventHandler Exited { add { } remove { } }
            public IntPtr Handle => IntPtr.Zero;
            public ProcessThreadCollection Threads => null;
            public IntPtr MainWindowHandle => IntPtr.Zero;
            public bool HasExited => _exit.Task.IsCompleted;
            public int ExitCode { get; private set; }
            public int Id => 4242;
            public string ProcessName => "host";
            public string ExecutablePath => "host.exe";
            /// <summary>
            /// Kill reports an exit with code -1.
            /// </summary>
            public void Kill() => Exit(-1);
            public bool WaitForInputIdle(int timeoutMs) => true;
            public Task<int> WaitForExit() => _exit.Task;
            public void Dispose() { }
        }
    }

    internal static class TestTaskExtensions
    {
        /// <summary>
        /// Races the task against a delay and throws TimeoutException if the delay wins, while the
        /// task itself keeps running.
        /// </summary>
        public static async Task<T> TimeoutAfterSeconds<T>(this Task<T> task, int seconds)
        {
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) != task)
            {
                throw new TimeoutException();
            }
            // Awaiting again rethrows the task's own exception unwrapped rather than as an
            // AggregateException, which is what Assert.ThrowsAsync needs.
            return await task;
        }
    }
}
