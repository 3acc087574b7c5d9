/*
 * Connects an observer to a window's docking messages and returns a disposable tied to that
 * subscription.
 */
using System;
using System.Windows;
using GarlaTro.UI.Windows;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingWindowMessageSubscriber
    {
        IDisposable Subscribe(
            IWindow window, 
            IDockingWindowMessageObserver dockingWindowMessageObserver);
    }
}
