using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Keeps Windows from showing its crash and error dialogs for this process, so a failing helper process
    /// ends instead of waiting for a user.
    /// </summary>
    public static class WindowsErrorReportingHelper
    {
        private const uint SEM_FAILCRITICALERRORS = 0x0001;
        private const uint SEM_NOGPFAULTERRORBOX = 0x0002;
        private const uint SEM_NOOPENFILEERRORBOX = 0x8000;

        [DllImport("kernel32.dll")]
        private static extern uint SetErrorMode(uint mode);

        public static void DisableWindowsCrashReportingDialogForCurrentProcess()
        {
            try
            {
                SetErrorMode(SEM_FAILCRITICALERRORS | SEM_NOGPFAULTERRORBOX | SEM_NOOPENFILEERRORBOX);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // No Windows error reporting where kernel32 or its SetErrorMode is missing: nothing to disable.
            }
        }
    }
}
