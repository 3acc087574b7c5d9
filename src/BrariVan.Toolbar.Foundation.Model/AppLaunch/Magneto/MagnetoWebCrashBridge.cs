using System;
using BrariVan.Toolbar.Foundation.Model.LogShipping;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Turns the exit of the MagnetoWeb process into a crash report: a non-zero exit code is a crash.
    /// </summary>
    internal sealed class MagnetoWebCrashBridge : IMagnetoWebExitHandler, IMagnetoCrashMonitor
    {
        public event Action<ComponentCrashInfo> InternalComponentCrashed = delegate { };

        public void HandleMagnetoWebExit(int exitCode)
        {
            if (exitCode == 0)
                return;

            InternalComponentCrashed(new ComponentCrashInfo
            {
                ProcessName = "MagnetoWeb.exe",
                AppKey = "MagnetoWeb",
                ExitCode = exitCode,
                LogRequests = LogRequestHelper.MagnetoWebLogRequest
            });
        }
    }
}
