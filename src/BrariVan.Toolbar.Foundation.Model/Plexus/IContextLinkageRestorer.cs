/*
 * Declares async preparation before restoring a set of window layout items; timeout is optional
 * and null by default.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    public interface IContextLinkageRestorer
    {
        Task PrepareToRestoration(ICollection<WindowLayoutItem> windowLayoutItems, TimeSpan? timeout = null);
    }
}
