using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet
{
    /// <summary>
    /// The option kinds of a WinINet per-connection option (INTERNET_PER_CONN_*).
    /// </summary>
    public enum PerConnectionOption
    {
        Flags = 1,
        ProxyServer = 2,
        ProxyBypass = 3,
        AutoconfigUrl = 4,
        AutodiscoveryFlags = 5,
        AutoconfigSecondaryUrl = 6,
        AutoconfigReloadDelayMins = 7,
        AutoconfigLastDetectTime = 8,
        AutoconfigLastDetectUrl = 9,
        FlagsUI = 10,
    }

    /// <summary>
    /// The bits of the Flags option (PROXY_TYPE_*).
    /// </summary>
    [Flags]
    public enum PerConnectionOptionFlags
    {
        Direct = 0x1,
        Proxy = 0x2,
        AutoProxyUrl = 0x4,
        AutoDetect = 0x8,
    }

    /// <summary>
    /// The value of one option (the union of INTERNET_PER_CONN_OPTION): a number or an ANSI string
    /// pointer, sized for its file-time member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PerConnectionOptionValueUnion
    {
        [FieldOffset(0)]
        public int flagValue;

        [FieldOffset(0)]
        public IntPtr pointerValue;

        [FieldOffset(0)]
        public System.Runtime.InteropServices.ComTypes.FILETIME fileTimeValue;
    }

    /// <summary>
    /// One per-connection option (INTERNET_PER_CONN_OPTION).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PerConnectionOptionStruct
    {
        public int optionType;
        public PerConnectionOptionValueUnion Value;
    }

    /// <summary>
    /// The option list that INTERNET_OPTION_PER_CONNECTION_OPTION reads and writes
    /// (INTERNET_PER_CONN_OPTION_LIST); Connection zero means the LAN connection.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PerConnectionOptionList
    {
        public int Size;
        public IntPtr Connection;
        public int OptionCount;
        public int OptionError;
        public IntPtr pOptions;
    }

    /// <summary>
    /// Entry point for building per-connection options (Create.Option).
    /// </summary>
    public sealed class Option
    {
    }
}
