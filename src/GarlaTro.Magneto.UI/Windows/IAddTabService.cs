using System.Drawing;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Serves the add-tab button of a tab region; the host's AddTabService implements it.
    /// </summary>
    public interface IAddTabService
    {
        void AddTabRequested(UiKey activeTabComponentKey, Rectangle windowPosition, Rectangle newTabButtonPosition);
    }
}
