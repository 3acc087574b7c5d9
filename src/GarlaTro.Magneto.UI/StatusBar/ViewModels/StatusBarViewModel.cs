/*
 * View models for the status bar tree. A root holds nodes, each node holds a left and a right
 * child, leaves hold an observable list of items and separators, and item view models mirror a
 * single component. Disposal cascades from the root down to the items. Each class except the
 * separator guards Dispose with a latch, so only the first call takes effect. Item view models
 * subscribe to their component's visibility and destruction events and raise IsVisible changes
 * from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using BrariVan.Common;
using BrariVan.Common.Threading;
using GarlaTro.Magneto.UI.StatusBar.Models;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Utility;

namespace GarlaTro.Magneto.UI.StatusBar.ViewModels
{
    internal sealed class StatusBarItemViewModel : IStatusBarItemViewModel
    {
        /// <summary>
        /// Built once and reused for every IsVisible notification, rather than allocating new
        /// arguments for each event.
        /// </summary>
        public static readonly PropertyChangedEventArgs IsVisibleChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs((Expression<Func<IStatusBarItemViewModel, bool>>)(viewModel => viewModel.IsVisible));
        private readonly IStatusBarItemComponent _component;
        private readonly Latch _disposeLatch = new Latch();

        public event PropertyChangedEventHandler PropertyChanged;

        public StatusBarItemViewModel(IStatusBarItemComponent component)
        {
            Guard.ArgumentIsNotNull(component, "component");
            _component = component;
            _component.IsVisibleChanged += ComponentOnIsVisibleChanged;
            _component.Destroyed += ComponentOnDestroyed;
        }

        public bool IsVisible
        {
            get
            {
                // A destroyed component reads as hidden whatever its own IsVisible flag says.
                return !_component.IsDestroyed && _component.IsVisible;
            }
        }

        public object Content
        {
            get { return _component.Content; }
        }

        public object ContentTemplate
        {
            get { return _component.ContentTemplate; }
        }

        public void Dispose()
        {
            // Only the first call that enters the latch unsubscribes; repeated calls do nothing.
            if (_disposeLatch.TryEnter())
                Unbind();
        }

        private void ComponentOnIsVisibleChanged(object sender, PropertyChangedEventArgs<bool> propertyChangedEventArgs)
        {
            RaisePropertyChanged(IsVisibleChangedEventArgs);
        }

        private void ComponentOnDestroyed(object sender, EventArgs eventArgs)
        {
            // On destruction the view model detaches first, then raises IsVisible once more so
            // bindings read the now-false value.
            Unbind();
            RaisePropertyChanged(IsVisibleChangedEventArgs);
        }

        private void RaisePropertyChanged(PropertyChangedEventArgs arguments)
        {
            this.RaiseEvent(PropertyChanged, arguments);
        }

        private void Unbind()
        {
            _component.IsVisibleChanged -= ComponentOnIsVisibleChanged;
            _component.Destroyed -= ComponentOnDestroyed;
        }
    }

    internal sealed class StatusBarLeafViewModel : IStatusBarLeafViewModel
    {
        private readonly ObservableCollection<IGenericStatusBarViewModel> _items;
        private readonly Latch _disposeLatch = new Latch();

        public StatusBarLeafViewModel(IEnumerable<IGenericStatusBarViewModel> items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            // The items are copied into a new collection, so later changes to the source sequence
            // are not seen.
            _items = new ObservableCollection<IGenericStatusBarViewModel>(items);
        }

        public ObservableCollection<IGenericStatusBarViewModel> Items
        {
            get
            {
                return _items;
            }
        }

        public void Dispose()
        {
            if (_disposeLatch.TryEnter())
            {
                // Every entry is disposed, separators included, whose Dispose does nothing.
                foreach (var viewModel in _items)
                    viewModel.Dispose();
            }
        }
    }

    internal sealed class StatusBarNodeViewModel : IStatusBarNodeViewModel
    {
        private readonly Latch _disposeLatch = new Latch();

        public StatusBarNodeViewModel(IGenericStatusBarViewModel left, IGenericStatusBarViewModel right)
        {
            Left = left;
            Right = right;
        }

        public IGenericStatusBarViewModel Left { get; private set; }

        public IGenericStatusBarViewModel Right { get; private set; }

        public void Dispose()
        {
            if (_disposeLatch.TryEnter())
            {
                // The constructor accepts nulls, so either side may be missing.
                if (Left != null)
                    Left.Dispose();

                if (Right != null)
                    Right.Dispose();
            }
        }
    }

    internal sealed class StatusBarSeparatorViewModel : IStatusBarSeparatorViewModel
    {
        public void Dispose()
        {
        }
    }

    internal sealed class StatusBarViewModel : IStatusBarViewModel
    {
        private readonly Latch _disposeLatch = new Latch();

        public StatusBarViewModel(IEnumerable<IStatusBarNodeViewModel> nodes)
        {
            Guard.ArgumentIsNotNull(nodes, "nodes");
            // The sequence is stored as given, not copied; Dispose enumerates it again.
            Nodes = nodes;
        }

        public IEnumerable<IStatusBarNodeViewModel> Nodes { get; private set; }

        public void Dispose()
        {
            if (_disposeLatch.TryEnter())
            {
                foreach (var node in Nodes)
                    node.Dispose();
            }
        }
    }
}
