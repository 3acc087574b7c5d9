/*
 * Menu item kinds, written to JSON by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MenuItemType
    {
        Command,
        SubMenu,
        Separator
    }
}
