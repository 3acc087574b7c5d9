/*
 * A named handler that tells whether it supports given portlet content, saves that content to a
 * layout section, rebuilds a view for a portlet id, and can override a descriptor.
 */
using System;
using System.Windows;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    public interface IPortletStateHandler
    {
        string Name { get; }

        bool Supports(object content);

        void Save(ILayoutSection section, object content);

        FrameworkElement Load(Guid portletId, ILayoutSection section);

        PortletDescriptor OverrideDescriptor(PortletDescriptor descriptor);
    }
}
