/*
 * Disposable view model for a remote view. It raises property change notifications and exposes the
 * WPF view, its open parameters and a loading-progress view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Host.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface IRemoteViewVm : IDisposable, INotifyPropertyChanged
    {
        FrameworkElement View { get; }
        IRemoteViewModelParameter ViewOpenParameters { get; }
        ILoadingProgressViewModel ProgressViewModel { get; }
    }
}
