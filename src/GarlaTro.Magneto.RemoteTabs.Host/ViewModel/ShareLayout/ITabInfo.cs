/*
 * Name and WPF bitmap icon of one tab in the share summary.
 */
using System.Windows.Media.Imaging;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface ITabInfo
    {
        string TabName { get; }
        BitmapImage TabIcon { get; }
    }
}
