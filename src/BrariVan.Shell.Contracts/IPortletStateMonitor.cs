/*
 * Tracks one portlet, chosen by setting PortletId, and exposes nullable suspension, mode,
 * selection and window-activity state plus a stream of its key presses.
 */
using System;
using System.ComponentModel;
using BrariVan.Infrastructure.Contracts;

namespace BrariVan.Shell.Contracts
{
    public interface IPortletStateMonitor : INotifyPropertyChanged, IDisposable
    {
        Guid PortletId { get; set; }
        bool? IsSuspended { get; }
        PortletMode? PortletMode { get; }
        bool? IsSelected { get; }
        bool? IsWindowActive { get; }
        IObservable<GlobalKeyPressEvent> PortletKeyPress { get; }
    }
}
