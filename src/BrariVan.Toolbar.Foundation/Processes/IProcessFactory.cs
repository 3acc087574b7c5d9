using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Creates, returns and searches for processes through IProcess, so callers never build
    /// System.Diagnostics.Process themselves.
    /// </summary>
    public interface IProcessFactory
    {
        /// <summary>
        /// Starts process in the previous console (no new window will be created) if it is possible that is true only for cui applications, for gui applications new window will be created.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        void Start(string fileName, string arguments = null);
        Task<IProcess> StartAsync(ProcessStartInfo startInfo);
        IProcess GetCurrent();
        /// <summary>
        /// Matches processes by executable path and, optionally, command line; withChildProcesses
        /// also includes processes started by the matches.
        /// </summary>
        IProcess[] FindProcesses(Func<string, bool> processPathCondition, Func<string, bool> commandLineCondition = null, bool withChildProcesses = false);
    }
}
