/*
 * Exposes a single WPF ICommand that a view can bind to for sharing the current tab.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System.Windows.Input;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public interface IShareCurrentTabController : IController
    {
        ICommand ShareCurrentTabCommand { get; }
    }
}
