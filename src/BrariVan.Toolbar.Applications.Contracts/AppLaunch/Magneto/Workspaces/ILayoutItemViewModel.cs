/*
 * One selectable, expandable layout row holding a name, a UiKey, a description and grouped apps,
 * with commands to select it and to toggle expansion. SelectMe is an event raised with an
 * ILayoutItemViewModel argument.
 */
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface ILayoutItemViewModel
    {
        string LayoutName { get; }

        UiKey LayoutId { get; }

        bool IsSelected { get; set; }

        string DescriptionText { get; }

        IReadOnlyArray<IApplicationGroupItemViewModel> ApplicationGroups { get; }

        ICommand SelectCommand { get; }

        event Action<ILayoutItemViewModel> SelectMe;
        
        bool IsExpanded { get; set; }
        
        ICommand ToggleExpandCommand { get; }
    }
}
