/*
 * Disposable view model for a remote menu, exposing its WPF view, size and visibility.
 */
using System;
using System.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    public interface IRemoteMenuViewVm : IDisposable
    {
        bool IsVisible { get; set; }
        double ViewWidth { get; }
        double ViewHeight { get; }
        FrameworkElement View { get; }
    }
}
