using System;
using System.Linq;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    /// <summary>
    /// One layout in a selection list (base of the layout history rows): its name and id, its
    /// application groups, and the select and expand commands.
    /// </summary>
    internal class LayoutItemViewModel : ViewModelBase, ILayoutItemViewModel
    {
        private bool _isSelected;
        private bool _isExpanded;

        public LayoutItemViewModel(string layoutName, UiKey layoutId,
            IApplicationGroupItemViewModel[] applicationGroups, bool isFilteredOut)
        {
            LayoutName = layoutName;
            LayoutId = layoutId;
            ApplicationGroups = new ReadOnlyArray<IApplicationGroupItemViewModel>(applicationGroups ?? new IApplicationGroupItemViewModel[0]);
            IsFilteredOut = isFilteredOut;
            DescriptionText = string.Join(", ", ApplicationGroups.Select(g => g.GroupName));
            SelectCommand = new ActionCommand(() => SelectMe(this));
            ToggleExpandCommand = new ActionCommand(() => IsExpanded = !IsExpanded);
        }

        public string LayoutName { get; }

        public UiKey LayoutId { get; }

        public bool IsFilteredOut { get; }

        public string DescriptionText { get; }

        public IReadOnlyArray<IApplicationGroupItemViewModel> ApplicationGroups { get; }

        public ICommand SelectCommand { get; }

        public ICommand ToggleExpandCommand { get; }

        public event Action<ILayoutItemViewModel> SelectMe = _ => { };

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value == _isExpanded) return;
                _isExpanded = value;
                OnPropertyChanged();
            }
        }
    }
}
