using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Menuitem;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    /// <summary>
    /// The layout (workspace) menu of a Magneto window: whether it shows, its items, and the
    /// workspace menu they were built from.
    /// </summary>
    internal interface ILayoutMenuVm
    {
        bool Visible { get; }

        IEnumerable<IMagnetoMenuItemViewModel> Menu { get; }

        LayoutMenuDto WorkspaceMenuState { get; }

        void ProcessWorkspaceMenu(LayoutMenuDto layoutMenu);
    }
}
