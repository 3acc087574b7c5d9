/*
 * Read-only settings for a layout menu: whether the account is secondary, whether running windows
 * are shown, and which layout choice starts selected.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI
{
    internal interface ILayoutMenuDescriptor
    {
        bool IsSecondaryAccount { get; }
        bool ShowRunningWindows { get; }
        LayoutChoice InitialLayoutChoice { get; }
    }
}
