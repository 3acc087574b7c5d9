using System.Windows;
using BrariVan.Common;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Keeps one hook per window in a read-only attached property. Because the change callback
    /// disposes the old hook, calling SetHook again leaves only the newest hook active.
    /// </summary>
    public static class WmGetMinMaxInfoHookHelper
    {
        /// <summary>
        /// The private key means only this class can set the property. Others can read it through
        /// the public DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey WmGetMinMaxInfoHookPropertyKey = DependencyProperty.RegisterAttachedReadOnly("WmGetMinMaxInfoHook", typeof(WmGetMinMaxInfoHook), typeof(WmGetMinMaxInfoHookHelper), new PropertyMetadata(WmGetMinMaxInfoHookPropertyChanged));

        public static void SetHook(Window window)
        {
            window.ArgumentIsNotNull(nameof(window));

            SetWmGetMinMaxInfoHook(window, new WmGetMinMaxInfoHook(window));
        }

        internal static WmGetMinMaxInfoHook GetWmGetMinMaxInfoHook(Window window)
        {
            window.ArgumentIsNotNull(nameof(window));

            return (WmGetMinMaxInfoHook)window.GetValue(WmGetMinMaxInfoHookPropertyKey.DependencyProperty);
        }

        private static void SetWmGetMinMaxInfoHook(Window window, WmGetMinMaxInfoHook hook)
        {
            window.SetValue(WmGetMinMaxInfoHookPropertyKey, hook);
        }

        /// <summary>
        /// Disposes the replaced hook so its message hook does not stay attached beside the new
        /// one.
        /// </summary>
        private static void WmGetMinMaxInfoHookPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as WmGetMinMaxInfoHook)?.Dispose();
        }
    }
}
