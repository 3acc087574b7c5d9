using System;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// Content of the shutdown prompt when the layout has no windows: there is nothing to save,
    /// its view only says so.
    /// </summary>
    internal sealed class SaveEmptyLayoutFlyoutVm : IFlyoutContent
    {
        public void SetHandle(IntPtr handle)
        {
        }
    }
}
