using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Citrix
{
    public interface ICitrixApi
    {
        /// <summary>
        /// The process runs in a Citrix (ICA) session.
        /// </summary>
        bool IsCitrixSession();

        /// <summary>
        /// A client is connected to the current session (it is active, not disconnected).
        /// </summary>
        bool IsConnected();
    }

    public class CitrixApi : ICitrixApi
    {
        private const string SessionNameVariable = "SESSIONNAME";
        private const string IcaSessionPrefix = "ICA";
        private static readonly IntPtr CurrentServer = IntPtr.Zero;
        private const int CurrentSession = -1;
        private const int ConnectStateInfoClass = 8;
        private const int ActiveState = 0;

        public bool IsCitrixSession()
        {
            var sessionName = Environment.GetEnvironmentVariable(SessionNameVariable);
            return sessionName != null && sessionName.StartsWith(IcaSessionPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsConnected()
        {
            IntPtr buffer;
            int bytesReturned;
            if (!WTSQuerySessionInformation(CurrentServer, CurrentSession, ConnectStateInfoClass, out buffer, out bytesReturned))
            {
                return false;
            }
            try
            {
                return Marshal.ReadInt32(buffer) == ActiveState;
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
        }

        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool WTSQuerySessionInformation(IntPtr server, int sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);
    }
}
