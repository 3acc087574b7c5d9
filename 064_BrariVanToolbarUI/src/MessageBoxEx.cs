using System;
using System.Windows;

namespace BrariVan.Toolbar.UI
{
    /// <summary>
    /// Show is a settable delegate so that message boxes can be swapped out where no dialog should
    /// appear.
    /// </summary>
    public static class MessageBoxEx
    {
        static MessageBoxEx()
        {
            Show = (s, s1, arg3, arg4) => MessageBox.Show(s, s1, arg3, arg4);
        }

        public static Action<string, string, MessageBoxButton, MessageBoxImage> Show;
    }
}
