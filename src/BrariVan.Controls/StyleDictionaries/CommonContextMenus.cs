/*
 * Keys for menu item, separator, context menu and menu item template resources, each a
 * ComponentResourceKey scoped to CommonContextMenus, so a theme entry matches only with that type
 * and the exact id.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    public static class CommonContextMenus {
        public static readonly ResourceKey GridMenuItemStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "GridMenuItemStyle");

        /// <summary>
        /// MenuItemStyleKey, DefaultMenuItemStyleKey and SimpleMenuItemStyleKey are three
        /// independent keys with distinct ids; none is an alias.
        /// </summary>
        public static readonly ResourceKey MenuItemStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "MenuItemStyle");

        public static readonly ResourceKey DefaultMenuItemStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "DefaultMenuItemStyle");

        public static readonly ResourceKey SimpleMenuItemStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "SimpleMenuItemStyle");

        public static readonly ResourceKey RadioButtonMenuItemStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "RadioButtonMenuItemStyle");

        public static readonly ResourceKey SolidSeparatorStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "SolidSeparatorStyle");

        /// <summary>
        /// DefaultContextMenuKey and DefaultContextMenuStyleKey differ only by the Style suffix in
        /// their ids, so they reach two different entries.
        /// </summary>
        public static readonly ResourceKey DefaultContextMenuKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "DefaultContextMenu");

        public static readonly ResourceKey DefaultContextMenuStyleKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "DefaultContextMenuStyle");

        public static readonly ResourceKey SettingsContextMenuKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "SettingsContextMenu");

        /// <summary>
        /// A template key rather than a style key, looked up the same way under its own id.
        /// </summary>
        public static readonly ResourceKey DefaultMenuItemControlTemplateKey = new ComponentResourceKey (
            typeof (CommonContextMenus),
            "DefaultMenuItemControlTemplate");
    }
}
