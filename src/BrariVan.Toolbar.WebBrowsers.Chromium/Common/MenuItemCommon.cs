namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using Newtonsoft.Json;

    using Xilium.CefGlue;

    /// <summary>
    /// The class represents the parameters for removal a menu item.
    /// </summary>
    public sealed class MenuItemKeyDescriptor
    {
        /// <summary>
        /// Gets the key of a menu item that should be removed from the menu bar.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
        
        /// <summary>
        /// Gets the parent of a menu item.
        /// </summary>
        [JsonProperty(PropertyName = "parentKey")]
        public string ParentKey { get; set; }
    }

    /// <summary>
    /// The message instructs the tool bar to remove a specified 
    /// as well as all children menu items in the menu bar.
    /// </summary>
    public sealed class MenuItemRemoveMessage
    {
        /// <summary>
        /// Wire name shared by both processes.
        /// </summary>
        private const string Name = "MenuItemRemoveMessage";

        /// <summary>
        /// Both arrays are sent as JSON strings. A null array serializes as "null" and parses back
        /// as null.
        /// </summary>
        public MenuItemRemoveMessage(MenuItemKeyDescriptor[] removed, MenuItemKeyDescriptor[] itemsInTree)
        {
            Removed = removed;
            ItemsInTree = itemsInTree;
        }

        /// <summary>
        /// Gets the keys of menu items that should be removed.
        /// </summary>
        public MenuItemKeyDescriptor[] Removed { get; }
        
        public MenuItemKeyDescriptor[] ItemsInTree { get; }

        public static bool TryParseMessage(CefProcessMessage message, out MenuItemRemoveMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // Index 0 holds the removed keys and index 1 the keys in the tree, as written by
            // ToMessage. Malformed JSON makes Json.NET throw here instead of returning false.
            var removed = JsonConvert.DeserializeObject<MenuItemKeyDescriptor[]>(message.Arguments.GetString(index: 0));
            var itemsInTree = JsonConvert.DeserializeObject<MenuItemKeyDescriptor[]>(message.Arguments.GetString(index: 1));
            value = new MenuItemRemoveMessage(removed, itemsInTree);
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            message.Arguments.SetString(index: 0, JsonConvert.SerializeObject(Removed));
            message.Arguments.SetString(index: 1, JsonConvert.SerializeObject(ItemsInTree));
            return message;
        }

        public override string ToString()
        {
            // Both arrays must be non-null here, or this throws NullReferenceException.
            return $"{Name}({nameof(Removed.Length)}: {Removed.Length}, {nameof(ItemsInTree.Length)}: {ItemsInTree.Length})";
        }
    }

    /// <summary>
    /// The message instructs the tool bar to create a new menu item in the menu bar.
    /// </summary>
    public class MenuItemCreateMessage
    {
        /// <summary>
        /// These are the values written into ItemType, but TryParseMessage does not check an
        /// incoming type against them.
        /// </summary>
        public const string Separator = "Separator";
        public const string SubMenu = "SubMenu";
        public const string Command = "Command";

        /// <summary>
        /// The wire name differs from the class name. Both processes must use this exact string.
        /// </summary>
        private const string Name = "MenuCreateItemMessage";

        /// <summary>
        /// Private, so local code can create only the three item types through the factory methods
        /// below.
        /// </summary>
        private MenuItemCreateMessage(string itemType, MenuItemDescriptor itemDescriptor)
        {
            ItemType = itemType;
            ItemDescriptor = itemDescriptor;
        }

        /// <summary>
        /// The type of a menu item.
        /// </summary>
        public string ItemType { get; }

        /// <summary>
        /// A menu item that should be created in the menu bar.
        /// </summary>
        public MenuItemDescriptor ItemDescriptor { get; }

        public static MenuItemCreateMessage CreateSeparator(MenuItemDescriptor itemDescriptor)
        {
            return new MenuItemCreateMessage(Separator, itemDescriptor);
        }

        public static MenuItemCreateMessage CreateSubMenu(MenuItemDescriptor itemDescriptor)
        {
            return new MenuItemCreateMessage(SubMenu, itemDescriptor);
        }

        public static MenuItemCreateMessage CreateCommand(MenuItemDescriptor itemDescriptor)
        {
            return new MenuItemCreateMessage(Command, itemDescriptor);
        }

        public static bool TryParseMessage(CefProcessMessage message, out MenuItemCreateMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            var itemType = message.Arguments.GetString(index: 0);
            // The descriptor travels as JSON at index 1, in whatever shape Json.NET produces for
            // MenuItemDescriptor. Malformed JSON throws rather than returning false.
            var itemDescriptor = JsonConvert.DeserializeObject<MenuItemDescriptor>(message.Arguments.GetString(index: 1));
           
            value = new MenuItemCreateMessage(itemType, itemDescriptor);
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            message.Arguments.SetString(index: 0, ItemType);
            message.Arguments.SetString(index: 1, JsonConvert.SerializeObject(ItemDescriptor));
            return message;
        }

        public override string ToString()
        {
            return string.Format("{0}({1}: {2})", Name, nameof(ItemDescriptor), ItemDescriptor);
        }
    }
}
