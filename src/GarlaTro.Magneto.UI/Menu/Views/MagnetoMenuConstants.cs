/*
 * Shared constants for the menu views. They hold cached PropertyChangedEventArgs for the Title,
 * Icon and IsVisible properties, and the WPF resource keys under which menu templates and styles
 * are found. The view models raise the cached arguments instead of creating new ones on each
 * change. The style selector and the presentation provider look resources up with these keys.
 */
#region Using Directives
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using GarlaTro.UI.Contracts.Menuitem;
  using GarlaTro.UI.Utility;
#endregion

namespace GarlaTro.Magneto.UI.Menu.Views
{
    internal static class MagnetoMenuConstants
    {
        /// <summary>
        /// Each argument is built from a property selector lambda rather than a string literal.
        /// </summary>
        public static readonly System.ComponentModel.PropertyChangedEventArgs TitleChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs<IMagnetoMenuItemViewModel, string>(viewModel => (viewModel.Title));

        public static readonly System.ComponentModel.PropertyChangedEventArgs IconChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs<IMagnetoMenuItemViewModel, Object>(viewModel => (viewModel.Icon));

        public static readonly System.ComponentModel.PropertyChangedEventArgs IsVisibleChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs<IMagnetoMenuItemViewModel, Boolean>(viewModel => (viewModel.IsVisible));

        /// <summary>
        /// Each key pairs this type with a string id, and a resource dictionary must define a
        /// matching ComponentResourceKey for a lookup to succeed.
        /// </summary>
        public static readonly ComponentResourceKey
        WindowMenuButtonTemplateKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "WindowMenuButtonTemplateKey"), SlimWindowMenuButtonTemplateKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "SlimWindowMenuButtonTemplateKey"), MenuCommandStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuCommandStyleKey"), MenuRegionStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuRegionStyleKey"), MenuRegionSeparatorStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuRegionSeparatorStyleKey"), MenuRegionSeparatorHeaderStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuRegionSeparatorHeaderStyleKey"), MenuMagnetoWindowStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuMagnetoWindowStyleKey"), MenuMagnetoLayoutStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuMagnetoLayoutStyleKey"), MenuItemStyleKey = new ComponentResourceKey(typeof(MagnetoMenuConstants), "MenuItemStyleKey");
  }
}
