using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
    /// <summary>
    /// The launched process exited before the launch finished; ExitCode is its exit code, when
    /// known.
    /// </summary>
    public class ProcessClosedWhileLaunchingException : Exception
    {
        public ProcessClosedWhileLaunchingException(uint? exitCode)
            : base("The process closed while it was launching (exit code " + (exitCode?.ToString() ?? "unknown") + ")")
        {
            ExitCode = exitCode;
        }

        public uint? ExitCode { get; }
    }
}
