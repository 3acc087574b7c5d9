/*
 * A preferences view model that exposes its tabs, the selected tab index, a Unity container, save
 * and save-and-close commands, the reason saving is blocked, and the child tab view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Unity;

namespace BrariVan.Shell.Contracts
{
    public interface IUserPreferencesViewModel : IDisposable
    {
        ObservableCollection<TabDescriptor> PreferencesTabs { get; }

        IUnityContainer Container { get; }
        int SelectedTabIndex { get; set; }
        ICommand SaveCommand { get; }
        ICommand SaveAndCloseCommand { get; }
        string WhyCantSaveReason { get; }
        IEnumerable<IPreferencesTabViewModel> ChildrenViewModels { get; }
    }
}
