/*
 * Defines the view model for a tab region pane. It raises property change notifications and
 * exposes the area's root layout model and a command that deletes a tab.
 */
#nullable enable
using System.ComponentModel;
using System.Windows.Input;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface ITabRegionPaneViewModel : INotifyPropertyChanged
    {
        IDockingAreaRoot DockingAreaRootLayoutModel { get; }

        ICommand DeleteTabCommand { get; }
    }
}
