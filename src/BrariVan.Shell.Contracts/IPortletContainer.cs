/*
 * A titled, activatable container identified by a Guid. It opens portlets from a descriptor and a
 * view factory, lists them and adjusts their minimum content size by width and height deltas. It
 * also notifies property changes and is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IPortletContainer : IDisposable, INotifyPropertyChanged
    {
        string Title { get; set; }
        Guid PortletContainerId { get; }
        bool IsActive { get; set; }

        void UpdateMinContentSize(Guid portletId, double deltaWidth, double deltaHeight);
        IPortletLayout OpenPortlet(Guid portletId,
                                    PortletDescriptor descriptor,
                                    Func<Guid, FrameworkElement> buildView);
        IEnumerable<IPortletLayout> GetPortlets();
    }
}
