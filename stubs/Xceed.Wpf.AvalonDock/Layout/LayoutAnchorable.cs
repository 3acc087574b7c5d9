// Stand-in for the docking library's tab model (used by
// src/Xceed.Wpf.AvalonDock): content, id, title, selection and activation within its pane and
// root, the tab's badge, colour and attention state, and closing (a user's close request goes to
// whoever listens for it; a close can be vetoed through Closing, and removes the tab from its pane),
// and the user's request to close the pane's other tabs.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Controls.TabViewControl;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using Xceed.Wpf.AvalonDock.Docking;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal sealed class LayoutAnchorable : LayoutElement, ILayoutAnchorable, ILayoutElementForFloatingWindow, ITabEditorViewModel
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(LayoutAnchorable), new PropertyMetadata(null));

        public static readonly DependencyProperty IsTitleOverridenProperty =
            DependencyProperty.Register(nameof(IsTitleOverriden), typeof(bool), typeof(LayoutAnchorable), new PropertyMetadata(false));

        public static readonly DependencyProperty IsEditingTitleProperty =
            DependencyProperty.Register(nameof(IsEditingTitle), typeof(bool), typeof(LayoutAnchorable), new PropertyMetadata(false));

        private readonly bool _enableGestures;
        private readonly ICommand _closeTabCommand;
        private readonly ICommand _closeAllOtherTabsCommand;
        private object _content;
        private string _contentId;
        private bool _isActive;
        private bool _isSelected;
        private bool _isEditAllowed = true;
        private bool _canFloat = true;
        private bool _needsAttention;
        private double _floatingWidth;
        private double _floatingHeight;
        private object _iconSource;
        private ITabBadge _badge;
        private TabStatusColor _tabStatusColor;
        private IDropOutManager _dropOutManager;

        public LayoutAnchorable()
            : this(false)
        {
        }

        public LayoutAnchorable(bool enableGestures)
        {
            _enableGestures = enableGestures;
            _closeTabCommand = new DelegateCommand(() => Close(CloseActionSource.User));
            _closeAllOtherTabsCommand = new DelegateCommand(() => CloseAllOtherTabsRequestedByUser?.Invoke());
        }

        public event EventHandler Closed;

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler IsActiveChanged;

        public event EventHandler IsSelectedChanged;

        /// <summary>The user asked to close this tab (its close button or shortcut).</summary>
        public event Action CloseRequestedByUser;

        /// <summary>The user asked to close every other tab of the pane.</summary>
        public event Action CloseAllOtherTabsRequestedByUser;

        public object Content
        {
            get => _content;
            set => Set(ref _content, value, nameof(Content));
        }

        public string ContentId
        {
            get => _contentId;
            set => Set(ref _contentId, value, nameof(ContentId));
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsTitleOverriden
        {
            get => (bool)GetValue(IsTitleOverridenProperty);
            set => SetValue(IsTitleOverridenProperty, value);
        }

        public bool IsEditingTitle
        {
            get => (bool)GetValue(IsEditingTitleProperty);
            set => SetValue(IsEditingTitleProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)_iconSource;
            set => Set(ref _iconSource, value, nameof(IconSource));
        }

        public bool IsEditAllowed
        {
            get => _isEditAllowed;
            set => Set(ref _isEditAllowed, value, nameof(IsEditAllowed));
        }

        public bool CanFloat
        {
            get => _canFloat;
            set => Set(ref _canFloat, value, nameof(CanFloat));
        }

        public bool NeedsAttention
        {
            get => _needsAttention;
            set => Set(ref _needsAttention, value, nameof(NeedsAttention));
        }

        public ITabBadge Badge
        {
            get => _badge;
            set => Set(ref _badge, value, nameof(Badge));
        }

        public TabStatusColor TabStatusColor
        {
            get => _tabStatusColor;
            set
            {
                if (Set(ref _tabStatusColor, value, nameof(TabStatusColor)) && IsSelected && Parent is ISelectedTabStatusColorConsumer consumer)
                    consumer.SelectedTabStatusColor = value;
            }
        }

        public double FloatingWidth
        {
            get => _floatingWidth;
            set => Set(ref _floatingWidth, value, nameof(FloatingWidth));
        }

        public double FloatingHeight
        {
            get => _floatingHeight;
            set => Set(ref _floatingHeight, value, nameof(FloatingHeight));
        }

        public IDropOutManager DropOutManager
        {
            get => _dropOutManager;
            set => Set(ref _dropOutManager, value, nameof(DropOutManager));
        }

        public ICommand CloseTabCommand => _closeTabCommand;

        public ICommand CloseAllOtherTabsCommand => _closeAllOtherTabsCommand;

        /// <summary>
        /// Selecting a tab unselects its siblings in the pane.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (!Set(ref _isSelected, value, nameof(IsSelected)))
                    return;
                (Parent as LayoutAnchorablePane)?.OnChildSelectionChanged(this);
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The active tab is selected in its pane and is its root's active content; only one tab
        /// of a root is active.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (!Set(ref _isActive, value, nameof(IsActive)))
                    return;
                if (value)
                    IsSelected = true;

                var root = Root;
                if (root != null)
                {
                    if (value)
                        root.ActiveContent = this;
                    else if (root.ActiveContent == this)
                        root.ActiveContent = null;
                }

                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A tab that was made active before it joined a layout becomes that layout's active content.
        /// </summary>
        protected override void OnParentChanged()
        {
            var root = Root;
            if (_isActive && root != null && root.ActiveContent != this)
                root.ActiveContent = this;
        }

        /// <summary>
        /// A user's close goes to the component that listens for it (it decides); without one, or
        /// for any other source, the tab closes unless Closing is cancelled.
        /// </summary>
        public void Close(CloseActionSource actionSource)
        {
            var closeRequested = CloseRequestedByUser;
            if (actionSource == CloseActionSource.User && closeRequested != null)
            {
                closeRequested();
                return;
            }

            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
                return;

            CloseInternal();
        }

        /// <summary>
        /// Closes without asking: leaves the pane and tells Closed.
        /// </summary>
        public void CloseInternal()
        {
            if (IsActive)
                IsActive = false;
            Parent?.RemoveChild(this);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
