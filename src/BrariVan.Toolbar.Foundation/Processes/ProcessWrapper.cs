/*
 * Wraps a Process and turns its exit into both an event and a task. EnableRaisingEvents makes
 * Process raise Exited. OnExited completes the WaitForExit task with the exit code and forwards
 * the event with this wrapper as sender, while most other members pass straight through.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// IProcess over a System.Diagnostics.Process.
    /// </summary>
    internal class ProcessWrapper : IProcess
    {
        private readonly Process _process;
        /// <summary>
        /// Completed once with the exit code, by the constructor or by OnExited, whichever sees the
        /// exit first; TrySetResult makes the second attempt a no-op.
        /// </summary>
        private readonly TaskCompletionSource<int> _exited = new TaskCompletionSource<int>();

        public ProcessWrapper(Process process)
        {
            _process = process;
            _process.EnableRaisingEvents = true;
            _process.Exited += OnExited;
            // Checked after subscribing: a process that exited before the handler was attached
            // would otherwise leave WaitForExit pending forever.
            if (_process.HasExited)
            {
                _exited.TrySetResult(_process.ExitCode);
            }
        }

        public event EventHandler Exited;

        public IntPtr Handle => _process.Handle;

        public ProcessThreadCollection Threads => _process.Threads;

        public IntPtr MainWindowHandle => _process.MainWindowHandle;

        public bool HasExited => _process.HasExited;

        public int ExitCode => _process.ExitCode;

        public int Id => _process.Id;

        public string ProcessName => _process.ProcessName;

        public string ExecutablePath => _process.MainModule?.FileName;

        public void Kill()
        {
            _process.Kill();
        }

        public bool WaitForInputIdle(int timeoutMs)
        {
            return _process.WaitForInputIdle(timeoutMs);
        }

        public Task<int> WaitForExit()
        {
            return _exited.Task;
        }

        public void Dispose()
        {
            // Unsubscribes before disposing so this wrapper stops receiving Exited.
            _process.Exited -= OnExited;
            _process.Dispose();
        }

        private void OnExited(object sender, EventArgs e)
        {
            _exited.TrySetResult(_process.ExitCode);
            Exited?.Invoke(this, e);
        }
    }
}
