/*
 * A view model that exposes the docking-area root layout taken from the registry, along with a
 * command that closes a tab. Neither value changes after construction.
 */
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Controls.TabViewControl;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class TabRegionPaneViewModel : ITabRegionPaneViewModel, INotifyPropertyChanged
    {
        private readonly IDockingAreaRoot _dockingAreaRootLayoutModel;
        private readonly ICommand _deleteTabCommand;

        public TabRegionPaneViewModel(IDockingAreaUiComponentElementRegistry dockingAreaUiComponentElementRegistry)
        {
            Guard.ArgumentIsNotNull(dockingAreaUiComponentElementRegistry, nameof(dockingAreaUiComponentElementRegistry));

            _dockingAreaRootLayoutModel = dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel;
            // Expects a TabViewItem whose DataContext is a LayoutAnchorable, and closes that
            // anchorable through the registry as a user action.
            _deleteTabCommand = new DelegateCommand<TabViewItem>(x => dockingAreaUiComponentElementRegistry.CloseLayoutAnchorable((LayoutAnchorable)x.DataContext, CloseActionSource.User));
        }

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Handlers are neither stored nor raised, so subscribers never receive a notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        #endregion

        #region Implementation of ITabRegionPaneViewModel

        public IDockingAreaRoot DockingAreaRootLayoutModel => _dockingAreaRootLayoutModel;
        public ICommand DeleteTabCommand => _deleteTabCommand;

        #endregion
    }
}
