/*
 * Mutable struct holding a monitor rectangle, a work-area rectangle and flags. Create sets the
 * private size field, which has no accessor, to the struct's marshalled byte size.
 */
namespace GarlaTro.UI.WinAPI
{
    using System.Runtime.InteropServices;

    public struct MonitorInfo
    {
        private int _size;
        private RECT _monitorRect;
        public RECT MonitorRect { get { return _monitorRect; } set { _monitorRect = value; } }
        private RECT _workRect;
        public RECT WorkRect { get { return _workRect; } set { _workRect = value; } }
        private uint _flags;
        public uint Flags { get { return _flags; } set { _flags = value; } }


        public static MonitorInfo Create()
        {
            return new MonitorInfo() { _size = Marshal.SizeOf<MonitorInfo>() };
        }
    }
}
