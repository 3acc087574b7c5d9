using System;
using System.Runtime.Serialization;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Windows message of a remote <see cref="IntPtr"/> handle
    /// </summary>
    [DataContract]
    public class RemoteNativeWindowsMessage
    {
        [DataMember]
        public WindowsMessage WindowsMessage { get; set; }

        /// <summary>
        /// Window handles are valid across processes in one session, so the raw value can be sent.
        /// </summary>
        [DataMember]
        public IntPtr Target { get; set; }

        [DataMember]
        public long Timestamp { get; set; }
    }
}
