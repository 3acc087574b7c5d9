/*
 * Content view model with no behaviour: the completion event starts with an empty handler and is
 * not raised here, and SetHandle ignores its argument.
 */
using System;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutPreloaderViewModel : IFlyoutPreloaderViewModel
    {
        public event Action<FlyoutResult> FlyoutContentComplete = result => { };

        public void SetHandle(IntPtr handle)
        {
        }
    }
}
