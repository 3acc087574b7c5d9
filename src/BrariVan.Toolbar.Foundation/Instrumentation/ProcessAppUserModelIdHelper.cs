using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// The process's explicit AppUserModelID (shell32), which groups its windows on the taskbar.
    /// </summary>
    public static class ProcessAppUserModelIdHelper
    {
        public const string AppUserModelIdVariableName = "AUTOBAHN_APP_USER_MODEL_ID";

        /// <summary>
        /// Sets the id handed down by the parent process in the environment variable, if any.
        /// </summary>
        public static void SetProcessAppId()
        {
            var appUserModelId = Environment.GetEnvironmentVariable(AppUserModelIdVariableName);
            if (!string.IsNullOrEmpty(appUserModelId))
            {
                SetProcessAppId(appUserModelId);
            }
        }

        public static void SetProcessAppId(string appUserModelId)
        {
            Marshal.ThrowExceptionForHR(SetCurrentProcessExplicitAppUserModelID(appUserModelId));
        }

        /// <summary>
        /// Null when the process has no explicit id.
        /// </summary>
        public static string GetCurrentProcessAppUserModelId()
        {
            IntPtr appUserModelId;
            if (GetCurrentProcessExplicitAppUserModelID(out appUserModelId) != 0 || appUserModelId == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                return Marshal.PtrToStringUni(appUserModelId);
            }
            finally
            {
                Marshal.FreeCoTaskMem(appUserModelId);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SetCurrentProcessExplicitAppUserModelID(string appId);

        [DllImport("shell32.dll")]
        private static extern int GetCurrentProcessExplicitAppUserModelID(out IntPtr appId);
    }
}
