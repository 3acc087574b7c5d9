/*
 * Builds a ribbon by a path of keys. Tabs come first, then groups within a tab, then buttons,
 * notifications, menu buttons, split buttons and item groups within a group. Each element is
 * placed by a long position. ShowNotification addresses a notification by the same tab, group and
 * key triple used to add it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrariVan.Shell.Contracts
{
    public interface IRibbonService
    {
        void AddTabIfNotExists(string key, string text, long position);

        void AddGroupIfNotExists(string tabKey, string key, long position);

        void AddButtonIfNotExists(string tabKey, string groupKey, string key, string text, ICommand command,
            long position, ImageDescriptor image = null, InputGesture hotkey = null, object toolTip = null);

        /// <summary>
        /// waitDelay is an int, while positions are long.
        /// </summary>
        void AddNotificationIfNotExists(string tabKey, string groupKey, string key, string text, long position,
            int waitDelay, ImageDescriptor image = null);

        void AddMenuButtonIfNotExists(string tabKey, string groupKey, string key, string text, long position, ImageDescriptor image,
                                      IEnumerable<ButtonItemDescriptor> items);

        /// <summary>
        /// Same as the overload above, but without an image.
        /// </summary>
        void AddMenuButtonIfNotExists(string tabKey, string groupKey, string key, string text, long position, IEnumerable<ButtonItemDescriptor> items);

        /// <summary>
        /// The split button takes its default item as a descriptor instead of a text and an image.
        /// </summary>
        void AddSplitButtonIfNotExists(string tabKey, string groupKey, string key, 
                                       ButtonItemDescriptor defaultItem, long position, IEnumerable<ButtonItemDescriptor> items);

        void AddItemsGroupIfNotExists(string tabKey, string groupKey, string key, string text, long position, IEnumerable<ButtonItemDescriptor> items, ImageDescriptor image = null);

        void ShowNotification(string tabKey, string groupKey, string key);
    }
}
