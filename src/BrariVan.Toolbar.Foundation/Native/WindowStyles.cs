using System;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Window style bits (GWL_STYLE) that the toolbar sets on windows it hosts.
    /// </summary>
    [Flags]
    public enum WindowStyles : uint
    {
        WS_CLIPCHILDREN = 0x02000000,
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000,
    }
}
