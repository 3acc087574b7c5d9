using System;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    /// <summary>
    /// A controller that describes whether a tab can be navigated to or not.
    /// </summary>
    public interface ITabNavigationStatusController : IController
    {
        /// <summary>
        /// If true, the tab can be activated by a non-user (i.e. in our case SendKeys).
        /// </summary>
        bool IsWindowNavigationEnabled { get; }

        /// <summary>
        /// Carries the new value of IsWindowNavigationEnabled.
        /// </summary>
        event Action<bool> IsWindowNavigationStatusChanged;
    }
}
