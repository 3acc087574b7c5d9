/*
 * Groups child menu view models as a submenu that is visible while any child is visible. Each
 * child is subscribed at construction. A child's IsVisibleChanged re-raises this region's own
 * change event. A child's Destroyed unsubscribes that child at once and schedules its removal from
 * the list on the task factory. Disposal unsubscribes and disposes every child still in the list,
 * which makes the region the owner of its children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuRegionViewModel : BaseMagnetoMenuItemViewModel<ISubMenuItemModel>, IMagnetoMenuRegionViewModel
    {
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// This is an ObservableCollection, so bound views see removals. Disposal, the visibility
        /// check and removal all lock on the collection itself.
        /// </summary>
        private readonly ObservableCollection<IMagnetoMenuItemViewModel> _items = new ObservableCollection<IMagnetoMenuItemViewModel>();

        public MagnetoMenuRegionViewModel(ISubMenuItemModel component, TaskFactory uiTaskFactory, IEnumerable<IMagnetoMenuItemViewModel> items, string counter = null)
            : base(component, counter)
        {
            _uiTaskFactory = uiTaskFactory;
            // Children are added only here. The only later change to the list is the removal of a
            // destroyed child.
            AddItems(items);
            Counter = counter;
        }

        public IEnumerable<IMagnetoMenuItemViewModel> Items { get { return _items; } }
        public string Counter { get; private set; }

        #region Overrides of BaseMagnetoMenuItemViewModel<ISubMenuItemModel>

        protected override void OnDispose()
        {
            base.OnDispose();

            lock (_items)
            {
                foreach (var item in _items)
                {
                    UnbindItem(item);
                    // Unbinding before Dispose means a Destroyed event raised by the child during
                    // disposal no longer reaches RemoveItem.
                    item.Dispose();
                }
            }
        }

        protected override bool GetIsVisible()
        {
            lock (_items)
            {
                foreach (var item in _items)
                {
                    // With no children, the loop does not run and the region is hidden.
                    if (item.IsVisible)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        private void AddItems(IEnumerable<IMagnetoMenuItemViewModel> items)
        {
            foreach (var item in items)
            {
                _items.Add(item);
                BindItem(item);
            }
        }

        private void RemoveItem(IMagnetoMenuItemViewModel item)
        {
            UnbindItem(item);
            // The unsubscribe happens immediately on the caller's thread. The list removal and the
            // visibility event run later through the task factory passed to the constructor.
            _uiTaskFactory.StartNew(() =>
            {
                lock (_items)
                {
                    _items.Remove(item);
                }

                // The event is raised after the removal, so GetIsVisible no longer counts the
                // destroyed child.
                RaiseIsVisibleChanged();
            });
        }

        private void BindItem(IMagnetoMenuItemViewModel item)
        {
            item.IsVisibleChanged += OnItemIsVisibleChanged;
            item.Destroyed += OnItemDestroyed;
        }

        private void OnItemDestroyed(object sender, System.EventArgs e)
        {
            RemoveItem((IMagnetoMenuItemViewModel)sender);
        }

        private void UnbindItem(IMagnetoMenuItemViewModel item)
        {
            item.IsVisibleChanged -= OnItemIsVisibleChanged;
            item.Destroyed -= OnItemDestroyed;
        }

        private void OnItemIsVisibleChanged(object sender, System.EventArgs e)
        {
            RaiseIsVisibleChanged();
        }
    }
}
