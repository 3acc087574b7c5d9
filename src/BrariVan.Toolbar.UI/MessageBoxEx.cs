/*
 * Holds a settable Show delegate that defaults to the standard WPF MessageBox, so callers can
 * replace it.
 */
using System;
using System.Windows;

namespace BrariVan.Toolbar.UI
{
    public static class MessageBoxEx
    {
        static MessageBoxEx()
        {
            Show = (text, caption, buttons, icon) => MessageBox.Show(text, caption, buttons, icon);
        }

        public static Action<string, string, MessageBoxButton, MessageBoxImage> Show;
    }
}
