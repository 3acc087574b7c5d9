/*
 * One selectable window row in the share-layout list. It holds a checked flag, title, app-count
 * text and the window's layout data.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface ILayoutWindowCheckBoxViewModel
    {
        bool IsChecked { get; set; }

        string WindowTitle { get; }

        string AppsCountString { get; }

        WindowLayoutData Data { get; }
    }
}
