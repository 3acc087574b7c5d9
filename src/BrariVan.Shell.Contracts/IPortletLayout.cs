/*
 * Placement of one portlet: its descriptor, id, position, current, minimum and maximum size, and
 * selection state, all settable except the descriptor.
 */
using System;
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IPortletLayout
    {
        PortletDescriptor Descriptor { get; }

        double PositionX { get; set; }
        double PositionY { get; set; }
        Size ActualSize { get; set; }
        Size MinActualSize { get; set; }
        Size MaxActualSize { get; set; }
        bool IsSelected { get; set; }
        Guid PortletId { get; set; }
    }
}
