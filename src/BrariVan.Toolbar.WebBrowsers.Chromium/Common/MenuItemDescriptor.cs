/*
 * Describes a menu item for JSON through Newtonsoft property names, and nests other items through
 * Children to form a tree.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public sealed class MenuItemDescriptor
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "base64PngIcon")]
        public string Base64PngIcon { get; set; }

        /// <summary>
        /// Getter-only over a field created with each instance, so the key descriptor is never null
        /// and cannot be replaced.
        /// </summary>
        [JsonProperty(PropertyName = "menuItemKeyDescriptor")]
        public MenuItemKeyDescriptor MenuItemKeyDescriptor => this._menuItemKeyDescriptor;

        /// <summary>
        /// Starts as an empty list, so a new item has no children rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "children")]
        public List<MenuItemDescriptor> Children { get; set; } = new List<MenuItemDescriptor>();

        /// <summary>
        /// Nullable, so an item may carry no order.
        /// </summary>
        [JsonProperty(PropertyName = "order")]
        public int? Order { get; set; }

        [JsonProperty(PropertyName = "type")]
        public MenuItemType Type { get; set; }

        private readonly MenuItemKeyDescriptor _menuItemKeyDescriptor = new MenuItemKeyDescriptor();
    }
}
