using BrariVan.Shell.Contracts.Modularity;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Used on the Host side.
    /// </summary>
    public interface IOpenWindowsRequestRegistrator
    {
        /// <summary>
        /// Registers window titles from the OpenWindowsRequest.
        /// Performs unique name adjustment if needed.
        /// Returns the the generated unique names, if changed, together with UiKey of the windows.
        /// </summary>
       Dictionary<UiKey,WindowTitles> RegisterWindowTitles(OpenWindowsRequest openWindowsRequest);
    }
}
