// Stand-in for the docking library's layout root (used by
// src/Xceed.Wpf.AvalonDock): the docking manager's floating windows, the active tab, and the
// clean-up that drops emptied panes and groups.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Owns the floating windows, giving each added window this root as its Parent and clearing the
    /// Parent on removal, with one ElementAdded or ElementRemoved per window. CollectGarbage makes
    /// repeated passes that remove tabless panes and childless groups below each window's root
    /// panel, until a pass removes nothing. It then lifts a lone child group's children and
    /// orientation into its parent. Finally it clears ActiveContent once that tab is no longer
    /// under this root.
    /// </summary>
    internal sealed class LayoutRoot : LayoutElement, ILayoutRoot
    {
        private readonly IDockingManager _manager;
        private readonly ObservableCollection<LayoutAnchorableFloatingWindow> _detachedWindows = new ObservableCollection<LayoutAnchorableFloatingWindow>();
        private ILayoutAnchorable _activeContent;

        public LayoutRoot(IDockingManager manager)
        {
            _manager = manager;
            _detachedWindows.CollectionChanged += OnDetachedWindowsChanged;
        }

        public event EventHandler<EventArgs> ElementAdded;

        public event EventHandler<EventArgs> ElementRemoved;

        public IDockingManager Manager => _manager;

        public ObservableCollection<LayoutAnchorableFloatingWindow> DetachedWindows => _detachedWindows;

        public IEnumerable<ILayoutElement> Children => _detachedWindows;

        public int ChildrenCount => _detachedWindows.Count;

        /// <summary>
        /// The one active tab under this root; a newly active tab makes the previous one inactive.
        /// </summary>
        public ILayoutAnchorable ActiveContent
        {
            get => _activeContent;
            set
            {
                if (_activeContent == value)
                    return;
                RaisePropertyChanging(nameof(ActiveContent));
                var previous = _activeContent;
                _activeContent = value;
                if (previous != null && previous.IsActive)
                    previous.IsActive = false;
                if (value != null && !value.IsActive)
                    value.IsActive = true;
                RaisePropertyChanged(nameof(ActiveContent));
            }
        }

        public void RemoveChild(ILayoutElement element)
        {
            _detachedWindows.Remove((LayoutAnchorableFloatingWindow)element);
        }

        /// <summary>
        /// Removes panes without tabs and groups without panes below the floating windows' root
        /// panels, and a group's only child group is folded into it.
        /// </summary>
        public void CollectGarbage()
        {
            bool removed;
            do
            {
                removed = false;
                foreach (var window in _detachedWindows.ToList())
                {
                    if (window.RootPanel == null)
                        continue;
                    foreach (var element in window.RootPanel.Descendents().OfType<ILayoutPane>().ToList())
                    {
                        if (element.ChildrenCount == 0 && element.Parent is LayoutAnchorablePaneGroup parent)
                        {
                            parent.RemoveChild(element);
                            removed = true;
                        }
                    }
                }
            }
            while (removed);

            foreach (var window in _detachedWindows)
            {
                foreach (var group in new[] { window.RootPanel }.Concat(window.RootPanel?.Descendents().OfType<LayoutAnchorablePaneGroup>() ?? Enumerable.Empty<LayoutAnchorablePaneGroup>()).Where(g => g != null).ToList())
                {
                    if (group.Children.Count == 1 && group.Children[0] is LayoutAnchorablePaneGroup only)
                    {
                        group.Orientation = only.Orientation;
                        var grandChildren = only.Children.ToList();
                        group.Children.Clear();
                        foreach (var child in grandChildren)
                            group.Children.Add(child);
                    }
                }
            }

            if (_activeContent is LayoutAnchorable active && active.Root != this)
                ActiveContent = null;
        }

        private void OnDetachedWindowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LayoutAnchorableFloatingWindow window in e.OldItems)
                {
                    window.Parent = null;
                    ElementRemoved?.Invoke(this, EventArgs.Empty);
                }
            }

            if (e.NewItems != null)
            {
                foreach (LayoutAnchorableFloatingWindow window in e.NewItems)
                {
                    window.Parent = this;
                    ElementAdded?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
