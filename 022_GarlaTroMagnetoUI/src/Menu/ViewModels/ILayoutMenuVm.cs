using System.Collections.Generic;
using GarlaTro.UI.Contracts.Menuitem;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    /// <summary>
    /// The layout (workspace) menu of a Magneto window: whether it shows, and its items.
    /// </summary>
    internal interface ILayoutMenuVm
    {
        bool Visible { get; }

        IEnumerable<IMagnetoMenuItemViewModel> Menu { get; }
    }
}
