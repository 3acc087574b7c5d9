/*
 * Flags choosing which log parts to include; All is 255, which is every defined bit combined.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    [Flags]
    public enum ToolbarLogParts
    {
        Toolbar = 1,
        Synapse = 2,
        Plexus = 4,
        MultiProcessHost = 8,
        WindowsEvents = 16,
        IE = 32,
        WebView2 = 64,
        LayoutsArchive = 128,
        All = 255
    }
}
