/*
 * Enums for toolbar window state, visual container kind and browser engine type. The first four
 * engine members carry EnumMember wire names, such as Chromium serialized as Chrome, while the
 * last three carry none.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum ToolbarWindowState
    {
        Maximized,
        Minimized,
        MinimizedToTray
    }

    public enum VisualContainer
    {
        Simple,
        Magneto
    }
}

namespace BrariVan.Toolbar.DataAccess
{
    public enum BrowserEngineTypeDto
    {
        [EnumMember(Value = "IE")]
        InternetExplorer,
        [EnumMember(Value = "IECompatible")]
        InternetExplorerCompatible,
        [EnumMember(Value = "Chrome")]
        Chromium,
        [EnumMember(Value = "EdgeWebView2")]
        EdgeWebView2,
        Undefined,
        Default,
        Electron
    }
}
