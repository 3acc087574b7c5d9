/*
 * A controller that exposes the Guid of its portlet.
 */
using System;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.ModularityAdapters
{
    public interface IPortletAdapterController : IController
    {
        Guid PortletId { get; }
    }
}
