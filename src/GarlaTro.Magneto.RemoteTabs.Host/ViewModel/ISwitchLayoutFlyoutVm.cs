/*
 * Extends the layout-name flyout contract for switching layouts, adding read-only description
 * text, a discard action and extra content shown in the flyout.
 */
using System.ComponentModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal interface ISwitchLayoutFlyoutVm : IChangeLayoutNameFlyout
    {
        string Description { get; }

        /// <summary>
        /// Drops unsaved changes before switching layout.
        /// </summary>
        IFlyoutGenericContentAction DiscardCommand { get; }

        IFlyoutContent AdditionalContent { get; }
    }
}
