/*
 * Wraps an operating-system process with its handles, threads, identity and exit state, and lets
 * callers kill it, wait for input idle, or await its exit as an int; callers dispose it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Processes
{
    public interface IProcess : IDisposable
    {
        event EventHandler Exited;

        IntPtr Handle { get; }

        ProcessThreadCollection Threads { get; }

        IntPtr MainWindowHandle { get; }
        bool HasExited { get; }
        int ExitCode { get; }
        int Id { get; }
        string ProcessName { get; }
        string ExecutablePath { get; }

        void Kill();

        bool WaitForInputIdle(int timeoutMs);

        Task<int> WaitForExit();
    }
}
