// Stand-in for the docking library's tab pane (used by
// src/Xceed.Wpf.AvalonDock): its tabs, the selected tab (kept when tabs come and go), the commands
// and flags its tab strip binds to, and whether it is the only pane of a floating window.
using System.Linq;
using System.Windows.Input;
using BrariVan.Controls.TabViewControl;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using Xceed.Wpf.AvalonDock.Docking;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Keeps one selected tab in step with the tabs' own IsSelected flags. Setting
    /// SelectedContentIndex to a valid index only marks that tab selected. The stored index changes
    /// only through SetSelectedIndex, which is called from OnChildSelectionChanged (which also
    /// unselects the other tabs) and from OnChildrenChanged after the collection changes. When a
    /// removed tab held the selection, the tab now at the old index, or the last tab, is marked
    /// selected: with tabs 0 to 2 and tab 2 selected and removed, Min(2, 1) marks tab 1.
    /// SetSelectedIndex raises the change events and copies the new tab's status color, or the
    /// default when no tab is selected.
    /// </summary>
    internal sealed class LayoutAnchorablePane : LayoutPaneBase<LayoutAnchorable>, ILayoutContentSelector, ISelectedTabStatusColorConsumer
    {
        private int _selectedIndex = -1;
        private ICommand _addTabCommand;
        private ICommand _activateNextTabCommand;
        private ICommand _activatePreviousTabCommand;
        private ICommand _shareCurrentTabCommand;
        private ICommand _closeTabCommand;
        private bool _isRibbonWindowLoaded;
        private bool _isNavigationEnabled = true;
        private bool _isAppLaunchEnabled = true;
        private ITabEditorViewModel _tabEditor;
        private TabStatusColor _selectedTabStatusColor;
        private IDropOutManager _dropOutManager;

        public LayoutAnchorablePane()
        {
        }

        public LayoutAnchorablePane(LayoutAnchorable anchorable)
        {
            Children.Add(anchorable);
        }

        public LayoutAnchorable SelectedContent => _selectedIndex >= 0 && _selectedIndex < Children.Count ? Children[_selectedIndex] : null;

        public int SelectedContentIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < 0 || value >= Children.Count)
                    value = -1;
                if (value >= 0)
                    Children[value].IsSelected = true;
                else
                    SetSelectedIndex(-1);
            }
        }

        public int IndexOf(LayoutAnchorable content) => Children.IndexOf(content);

        public ICommand AddTabCommand
        {
            get => _addTabCommand;
            set => Set(ref _addTabCommand, value, nameof(AddTabCommand));
        }

        public ICommand ActivateNextTabCommand
        {
            get => _activateNextTabCommand;
            set => Set(ref _activateNextTabCommand, value, nameof(ActivateNextTabCommand));
        }

        public ICommand ActivatePreviousTabCommand
        {
            get => _activatePreviousTabCommand;
            set => Set(ref _activatePreviousTabCommand, value, nameof(ActivatePreviousTabCommand));
        }

        public ICommand ShareCurrentTabCommand
        {
            get => _shareCurrentTabCommand;
            set => Set(ref _shareCurrentTabCommand, value, nameof(ShareCurrentTabCommand));
        }

        public ICommand CloseTabCommand
        {
            get => _closeTabCommand;
            set => Set(ref _closeTabCommand, value, nameof(CloseTabCommand));
        }

        public bool IsRibbonWindowLoaded
        {
            get => _isRibbonWindowLoaded;
            set => Set(ref _isRibbonWindowLoaded, value, nameof(IsRibbonWindowLoaded));
        }

        public bool IsNavigationEnabled
        {
            get => _isNavigationEnabled;
            set => Set(ref _isNavigationEnabled, value, nameof(IsNavigationEnabled));
        }

        public bool IsAppLaunchEnabled
        {
            get => _isAppLaunchEnabled;
            set => Set(ref _isAppLaunchEnabled, value, nameof(IsAppLaunchEnabled));
        }

        public ITabEditorViewModel TabEditor
        {
            get => _tabEditor;
            set => Set(ref _tabEditor, value, nameof(TabEditor));
        }

        public TabStatusColor SelectedTabStatusColor
        {
            get => _selectedTabStatusColor;
            set => Set(ref _selectedTabStatusColor, value, nameof(SelectedTabStatusColor));
        }

        public IDropOutManager DropOutManager
        {
            get => _dropOutManager;
            set => Set(ref _dropOutManager, value, nameof(DropOutManager));
        }

        /// <summary>
        /// True when the pane's group is the root panel of a floating window.
        /// </summary>
        public bool IsDirectlyHostedInFloatingWindow => Parent is LayoutAnchorablePaneGroup group && group.Parent is LayoutAnchorableFloatingWindow;

        /// <summary>
        /// True when the pane is the only pane of its floating window.
        /// </summary>
        public bool IsSinglePaneContainer
        {
            get
            {
                ILayoutElement top = this;
                while (top.Parent != null && !(top.Parent is LayoutAnchorableFloatingWindow))
                    top = top.Parent;
                return top.Parent != null && top.Descendents().OfType<LayoutAnchorablePane>().Count() == 1;
            }
        }

        public override void Accept(ILayoutPaneVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override void OnParentChanged()
        {
            RaisePropertyChanged(nameof(IsDirectlyHostedInFloatingWindow));
            RaisePropertyChanged(nameof(IsSinglePaneContainer));
        }

        internal void OnChildSelectionChanged(LayoutAnchorable child)
        {
            if (child.IsSelected)
            {
                foreach (var other in Children.Where(c => c != child && c.IsSelected).ToList())
                    other.IsSelected = false;
                SetSelectedIndex(Children.IndexOf(child));
            }
            else if (SelectedContent == child)
            {
                SetSelectedIndex(-1);
            }
        }

        /// <summary>
        /// Keeps a selection while the pane has tabs: a removed selected tab hands it to the tab
        /// now at its place (or the last one).
        /// </summary>
        protected override void OnChildrenChanged()
        {
            var selected = Children.Where(c => c.IsSelected).ToList();
            if (selected.Count > 0)
            {
                foreach (var other in selected.Skip(1))
                    other.IsSelected = false;
                SetSelectedIndex(Children.IndexOf(selected[0]));
                return;
            }

            if (Children.Count == 0)
            {
                SetSelectedIndex(-1);
                return;
            }

            Children[_selectedIndex < 0 ? 0 : System.Math.Min(_selectedIndex, Children.Count - 1)].IsSelected = true;
        }

        private void SetSelectedIndex(int index)
        {
            if (_selectedIndex == index)
            {
                RaisePropertyChanged(nameof(SelectedContent));
                return;
            }

            RaisePropertyChanging(nameof(SelectedContentIndex));
            _selectedIndex = index;
            RaisePropertyChanged(nameof(SelectedContentIndex));
            RaisePropertyChanged(nameof(SelectedContent));
            SelectedTabStatusColor = SelectedContent?.TabStatusColor ?? default(TabStatusColor);
        }
    }
}
