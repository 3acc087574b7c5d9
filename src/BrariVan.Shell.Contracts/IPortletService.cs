/*
 * Opens portlets in a given dashboard, in the active one or popped out, from either a view factory
 * or a view model. It also queries the active portlet, all containers, the active container and
 * the container holding a given portlet.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IPortletService
    {
        /// <summary>
        /// The parameter order differs from IPortletContainer.OpenPortlet, where the descriptor
        /// comes before the view factory.
        /// </summary>
        IPortletLayout OpenPortlet(Guid portletId, Func<Guid, FrameworkElement> buildView, PortletDescriptor descriptor, Guid dashboardId);

        void BringToFront(Guid portletId);

        IPortletLayout OpenPortletInActiveDashboard(Guid portletId, Func<Guid, FrameworkElement> buildView,
                                                    PortletDescriptor descriptor);

        IPortletLayout GetActivePortlet();

        IPortletContainer GetActivePortletContainer();
        
        IEnumerable<IPortletContainer> GetPortletContainers();

        IPortletContainer GetPortletContainerFor(IPortletLayout portlet);

        IPortletLayout OpenPoppedOutPortlet(Guid portletId, Func<Guid, FrameworkElement> buildView,
                                            PortletDescriptor descriptor);

        /// <summary>
        /// These view-model overloads take no view factory, unlike their counterparts above.
        /// </summary>
        IPortletLayout OpenPoppedOutPortlet(Guid portletId, object viewModel, PortletDescriptor descriptor);
        void RegisterResourceDictionary(Uri packUri);
        IPortletLayout OpenPortletInActiveDashboard(Guid portletId, object viewModel, PortletDescriptor descriptor);
    }
}
