// Stand-in for the docking library's focus hook (used by
// src/Xceed.Wpf.AvalonDock): while set up for a manager, a tab of that manager's layout whose pane
// takes keyboard focus (anywhere inside it) becomes the layout's active content.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal static class FocusElementManager
    {
        private static readonly List<IDockingManager> Managers = new List<IDockingManager>();
        private static bool _registered;

        public static IDisposable SetupFocusManagement(IDockingManager manager)
        {
            if (!_registered)
            {
                _registered = true;
                EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus), true);
            }

            Managers.Add(manager);
            return Disposable.Create(() => Managers.Remove(manager));
        }

        private static void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Managers.Count == 0 || !(e.NewFocus is DependencyObject focused))
                return;

            for (var current = focused; current != null; current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (current is LayoutAnchorablePaneControl paneControl)
                {
                    var selected = paneControl.Pane.SelectedContent;
                    if (selected != null && Managers.Exists(m => m.Layout == selected.Root))
                        selected.IsActive = true;
                    return;
                }
            }
        }
    }
}
