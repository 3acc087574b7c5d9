/*
 * Layout rename flyout contract that adds an editable description to the layout-name flyout.
 */
using System.ComponentModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface ILayoutRenameFlyoutVm : IChangeLayoutNameFlyout
    {
        string Description { get; set; }
    }
}
