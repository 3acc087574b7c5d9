// Stand-in for the docking library's layout model base (used by
// src/Xceed.Wpf.AvalonDock): an element knows its parent and root and tells property changes; a
// group keeps its children in a collection that sets and clears their parent, moves a child out
// of its old parent when it is added elsewhere, and tells changes of its children and of its
// subtree. Compiled into the library (see Library/BrariVan.csproj): 060's layout interfaces are
// internal.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// LayoutElement stores its parent and raises PropertyChanging and PropertyChanged for it, for
    /// every Set call that changes a value, and for every dependency property change. Root walks up
    /// the parents until it finds an ILayoutRoot. Each LayoutGroup owns a ChildrenCollection that
    /// sets a child's Parent on insert and replace and clears it on remove and clear, first taking
    /// the child out of any other parent. Every collection change raises ChildrenCount, calls
    /// OnChildrenChanged, and then raises ChildrenCollectionChanged and ChildrenTreeChanged; the
    /// tree event climbs through the parent groups as TreeChanged.
    /// </summary>
    internal abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        private ILayoutContainer _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        ILayoutContainer ILayoutElement.Parent => _parent;

        internal ILayoutContainer Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                    return;
                RaisePropertyChanging(nameof(Parent));
                _parent = value;
                OnParentChanged();
                RaisePropertyChanged(nameof(Parent));
            }
        }

        ILayoutRoot ILayoutElement.Root => Root;

        internal ILayoutRoot Root
        {
            get
            {
                ILayoutElement current = this;
                while (current != null)
                {
                    if (current is ILayoutRoot root)
                        return root;
                    current = current.Parent;
                }
                return null;
            }
        }

        protected virtual void OnParentChanged()
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected bool Set<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            RaisePropertyChanging(propertyName);
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            RaisePropertyChanged(e.Property.Name);
        }
    }

    internal sealed class ChildrenTreeChangedEventArgs : EventArgs
    {
        public ChildrenTreeChangedEventArgs(ChildrenTreeChange change)
        {
            Change = change;
        }

        public ChildrenTreeChange Change { get; }
    }

    internal abstract class LayoutGroupBase : LayoutElement
    {
        public event EventHandler ChildrenCollectionChanged;

        internal event EventHandler<ChildrenTreeChangedEventArgs> ChildrenTreeChanged;

        protected void OnChildrenCollectionChanged()
        {
            ChildrenCollectionChanged?.Invoke(this, EventArgs.Empty);
            RaiseChildrenTreeChanged(ChildrenTreeChange.DirectChildrenChanged);
        }

        private void RaiseChildrenTreeChanged(ChildrenTreeChange change)
        {
            ChildrenTreeChanged?.Invoke(this, new ChildrenTreeChangedEventArgs(change));
            (Parent as LayoutGroupBase)?.RaiseChildrenTreeChanged(ChildrenTreeChange.TreeChanged);
        }
    }

    /// <summary>
    /// A group of children of one kind. Children is the collection the callers add to, insert into
    /// and clear; it keeps each child's Parent.
    /// </summary>
    internal abstract class LayoutGroup<T> : LayoutGroupBase, ILayoutGroup where T : class, ILayoutElement
    {
        private readonly ObservableCollection<T> _children;

        protected LayoutGroup()
        {
            _children = new ChildrenCollection(this);
            _children.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(ChildrenCount));
                OnChildrenChanged();
                OnChildrenCollectionChanged();
            };
        }

        public ObservableCollection<T> Children => _children;

        IEnumerable<ILayoutElement> ILayoutContainer.Children => _children.Cast<ILayoutElement>();

        public int ChildrenCount => _children.Count;

        protected virtual void OnChildrenChanged()
        {
        }

        public void RemoveChild(ILayoutElement element)
        {
            _children.Remove((T)element);
        }

        public int IndexOfChild(ILayoutElement element)
        {
            return element is T child ? _children.IndexOf(child) : -1;
        }

        public void InsertChildAt(int index, ILayoutElement element)
        {
            _children.Insert(index, (T)element);
        }

        public void RemoveChildAt(int childIndex)
        {
            _children.RemoveAt(childIndex);
        }

        public void MoveChild(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex || oldIndex < 0 || newIndex < 0)
                return;
            _children.Move(oldIndex, newIndex);
        }

        private sealed class ChildrenCollection : ObservableCollection<T>
        {
            private readonly LayoutGroup<T> _owner;

            public ChildrenCollection(LayoutGroup<T> owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, T item)
            {
                var element = (LayoutElement)(object)item;
                var oldParent = element.Parent;
                if (oldParent != null && oldParent != _owner)
                {
                    oldParent.RemoveChild(item);
                }
                else if (oldParent == _owner)
                {
                    // Inserting a child that is already here moves it.
                    var oldIndex = IndexOf(item);
                    // Example: with children A, B, C, inserting A at 3 gives oldIndex 0 and a
                    // target of 2, which is at most Count - 1, so the children become B, C, A.
                    Move(oldIndex, Math.Min(index > oldIndex ? index - 1 : index, Count - 1));
                    return;
                }

                base.InsertItem(Math.Min(index, Count), item);
                element.Parent = _owner;
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                ((LayoutElement)(object)item).Parent = null;
            }

            protected override void SetItem(int index, T item)
            {
                var old = this[index];
                if (ReferenceEquals(old, item))
                    return;
                var element = (LayoutElement)(object)item;
                if (element.Parent != null)
                    element.Parent.RemoveChild(item);
                base.SetItem(index, item);
                ((LayoutElement)(object)old).Parent = null;
                element.Parent = _owner;
            }

            protected override void ClearItems()
            {
                var old = this.ToList();
                base.ClearItems();
                foreach (var item in old)
                    ((LayoutElement)(object)item).Parent = null;
            }
        }
    }

    internal static class Extensions
    {
        /// <summary>
        /// The floating window whose docking area holds the element (the element itself when it is
        /// one), or null.
        /// </summary>
        internal static LayoutAnchorableFloatingWindow GetFloatingWindowRoot(this ILayoutElement element)
        {
            for (var current = element; current != null; current = current.Parent)
            {
                if (current is LayoutAnchorableFloatingWindow floatingWindow)
                    return floatingWindow;
            }

            return null;
        }

        /// <summary>
        /// Every element below the given one, depth first, parents before their children.
        /// </summary>
        internal static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            if (!(element is ILayoutContainer container))
                yield break;

            foreach (var child in container.Children.ToList())
            {
                yield return child;
                foreach (var grandChild in child.Descendents())
                    yield return grandChild;
            }
        }
    }
}
