/*
 * Exposes a window handle and whether it has been created yet.
 */
using System;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    public interface IHandleHolder
    {
        bool IsHandleCreated { get; }
        IntPtr Handle { get; }
    }
}
