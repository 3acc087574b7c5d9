/*
 * Choices from the layout-selection dialog (running layout, saved layout or close), written to
 * JSON as names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LayoutSelectionDialogAction
    {
        SelectRunningLayout,
        SelectSavedLayout,
        CloseWindow
    }
}
