/*
 * Models a menu as a serializable tree. MenuItem holds a title and a visibility flag. A separator
 * adds nothing, and a region nests a further MenuItem array with a counter string. A command adds
 * a key and shortcut text, and a window command extends a command with window details, extra
 * actions, a subtitle and an active flag. The base lists all four subtypes as known types, so
 * arrays typed as MenuItem, such as a region's Items, can hold any mix of them and nest to any
 * depth.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    [DataContract]
    [KnownType(typeof(MenuItemSeparator))]
    [KnownType(typeof(MenuItemRegion))]
    [KnownType(typeof(MenuItemCommand))]
    [KnownType(typeof(MenuItemWindowCommand))]
    public class MenuItem
    {
        [DataMember]
        [JsonProperty(PropertyName = "isVisible")]
        public bool IsVisible { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        public MenuItem(string title, bool isVisible)
        {
            IsVisible = isVisible;
            Title = title;
        }
    }

    [DataContract]
    public class MenuItemAdditionalAction
    {
        [DataMember]
        [JsonProperty(PropertyName = "actionKey")]
        public UiKey ActionKey { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        public MenuItemAdditionalAction(UiKey actionKey, string title)
        {
            ActionKey = actionKey;
            Title = title;
        }
    }

    [DataContract]
    [KnownType(typeof(MenuItemWindowCommand))]
    public class MenuItemCommand : MenuItem
    {
        /// <summary>
        /// Has no access modifier, so it is private and only the constructor sets it; DataMember
        /// and JsonProperty still include it when the object is serialized.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "key")]
        UiKey Key { get; set;  }

        [DataMember]
        [JsonProperty(PropertyName = "shortcut")]
        public string Shortcut { get; set; }

        public MenuItemCommand(string title, bool isVisible, UiKey key, string shortcut) : base(title, isVisible)
        {
            Key = key;
            Shortcut = shortcut;
        }
    }

    [DataContract]
    public class MenuItemWindowCommand : MenuItemCommand
    {
        [DataMember]
        [JsonProperty(PropertyName = "windowInfo")]
        public WindowMenuEntryDto WindowInfo { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "additionalActions")]
        public MenuItemAdditionalAction[] AdditionalActions { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "subTitle")]
        public string SubTitle { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// additionalActions is a params array, so a call with no trailing actions stores an empty
        /// array rather than null.
        /// </summary>
        public MenuItemWindowCommand(string title, string subTitle, bool isVisible, UiKey key, WindowMenuEntryDto windowInfo, bool isActive, string shortcut, params MenuItemAdditionalAction[] additionalActions)
            : base(title, isVisible, key, shortcut)
        {
            WindowInfo = windowInfo;
            AdditionalActions = additionalActions;
            SubTitle = subTitle;
            IsActive = isActive;
        }
    }

    [DataContract]
    public class MenuItemRegion : MenuItem
    {
        [DataMember]
        [JsonProperty(PropertyName = "items")]
        public MenuItem[] Items { get; set; }

        /// <summary>
        /// The JSON name is capitalized, unlike every other member in this file, so JSON readers
        /// must look for Counter.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "Counter")]
        public string Counter { get; set; }

        public MenuItemRegion(string title, bool isVisible, MenuItem[] items, string counter) : base(title, isVisible)
        {
            Items = items;
            Counter = counter;
        }
    }

    [DataContract]
    public class MenuItemSeparator : MenuItem
    {
        public MenuItemSeparator(string title, bool isVisible) : base(title, isVisible)
        {
        }
    }
}
