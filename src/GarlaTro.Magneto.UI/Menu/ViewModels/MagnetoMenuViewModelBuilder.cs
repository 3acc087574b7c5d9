/*
 * Turns a tree of menu view parts into view models. Build creates a root context and walks the
 * tree depth-first. Each child context processes its own children first, so a region or separator
 * can collect its finished children before it is created and appended to its parent's list. Every
 * append relinks NextInList across the parent list, which lets separators find the next visible
 * item. Separator nodes do not nest: each flattens into its parent as a plain separator, a header,
 * the group's items and a trailing plain separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Menu.MenuViewPart;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuViewModelBuilder : IMagnetoMenuViewModelBuilder
    {
        private readonly TaskFactory _uiTaskFactory;
        private readonly IMagnetoMenuItemViewModelFactory _menuItemViewModelFactory;

        public MagnetoMenuViewModelBuilder(TaskFactory uiTaskFactory, IMagnetoMenuItemViewModelFactory menuItemViewModelFactory)
        {
            _uiTaskFactory = uiTaskFactory;
            _menuItemViewModelFactory = menuItemViewModelFactory;
        }

        public IMagnetoMenuRegionViewModel Build(IMenuViewPart viewPart)
        {
            var rootContext = new MagnetoMenuViewModelBuilderContext(viewPart);
            // The root node itself is never passed to Process; only its descendants are. Its model
            // must be an ISubMenuItemModel, or the cast below throws InvalidCastException.
            ProcessChildren(rootContext);
            var items = rootContext.GetViewModels();
            var menu = (ISubMenuItemModel)rootContext.ComponentModel;

            return _menuItemViewModelFactory.CreateRegion(menu, _uiTaskFactory, items);
        }

        private void ProcessChildren(MagnetoMenuViewModelBuilderContext context)
        {
            foreach (var child in context.Children)
            {
                var childContext = new MagnetoMenuViewModelBuilderContext(child, context);
                ProcessChildren(childContext);
                Process(childContext);
            }
        }

        private void Process(MagnetoMenuViewModelBuilderContext context)
        {
            // The three checks are independent. A model that implements several of these
            // interfaces is processed once per matching kind, and each pass appends to the parent.
            var isCommand = context.ComponentModel as ICommandMenuItemModel;
            if (isCommand != null)
            {
                ProcessCommand(context, isCommand);
            }

            var isRegion = context.ComponentModel as ISubMenuItemModel;
            if (isRegion != null)
            {
                ProcessRegion(context, isRegion);
            }

            var isSeparator = context.ComponentModel as ISeparatorMenuItemModel;
            if (isSeparator != null)
            {
                ProcessSeparator(context, isSeparator);
            }
        }

        private void ProcessCommand(
            MagnetoMenuViewModelBuilderContext context,
            ICommandMenuItemModel component
            )
        {
            // Commands are keyed with UiKey.Empty and get the owning component as their command
            // parameter. A command node's children are still processed, but their view models are
            // not used.
            var item = _menuItemViewModelFactory.CreateCommand(UiKey.Empty, component, _uiTaskFactory, context.OwningComponent);
            context.AddToParent(item);
            return;
        }

        private void ProcessRegion(
            MagnetoMenuViewModelBuilderContext context,
            ISubMenuItemModel component
            )
        {
            // The children were already built by ProcessChildren. GetViewModels drops any leading
            // plain separators.
            var items = context.GetViewModels();
            var item = _menuItemViewModelFactory.CreateRegion(component, _uiTaskFactory, items);
            context.AddToParent(item);
        }

        private void ProcessSeparator(
            MagnetoMenuViewModelBuilderContext context,
            ISeparatorMenuItemModel component
            )
        {
            // The same items list is shared by all three separators and appended to the parent
            // between them, so each separator watches the group's items. Example: a group with
            // items A and B, added to a parent that already holds X, gives the parent list X, sep,
            // header, A, B, sep, linked X→sep→header→A→B→sep.
            var items = context.GetViewModels();
            var header = _menuItemViewModelFactory.CreateSeparator(component, _uiTaskFactory, items);
            context.AddToParent(header);

            var headerMarker = _menuItemViewModelFactory.CreateSeparatorHeader(component, _uiTaskFactory, items);
            context.AddToParent(headerMarker);

            context.AddToParent(items);

            var tail = _menuItemViewModelFactory.CreateSeparator(component, _uiTaskFactory, items);
            context.AddToParent(tail);
        }

        private sealed class MagnetoMenuViewModelBuilderContext
        {
            private readonly IMenuViewPart _viewPart;
            private readonly MagnetoMenuViewModelBuilderContext _parent;
            /// <summary>
            /// Stays null until the first add; GetViewModels then returns a new empty list.
            /// </summary>
            private List<IMagnetoMenuItemViewModel> _items;

            public MagnetoMenuViewModelBuilderContext(IMenuViewPart viewPart)
            {
                _viewPart = viewPart;
            }

            public MagnetoMenuViewModelBuilderContext(IMenuViewPart viewPart, MagnetoMenuViewModelBuilderContext parent)
            {
                _parent = parent;
                _viewPart = viewPart;
            }

            public IUiComponent OwningComponent { get { return _viewPart.OwningComponent; } }
            public IBaseMenuItemModel ComponentModel { get { return _viewPart.ComponentModel; } }
            public IEnumerable<IMenuViewPart> Children { get { return _viewPart.Items; } }

            public void AddToParent(IMagnetoMenuItemViewModel item)
            {
                // The root context has no parent, so only child contexts may add to a parent.
                Guard.IsNotNull(_parent);
                _parent.Add(item);
            }

            public void AddToParent(IEnumerable<IMagnetoMenuItemViewModel> items)
            {
                Guard.IsNotNull(_parent);
                _parent.Add(items);
            }

            public List<IMagnetoMenuItemViewModel> GetViewModels()
            {
                if (_items == null)
                {
                    return new List<IMagnetoMenuItemViewModel>();
                }

                // SkipWhile drops only the leading run of plain separators; headers and later
                // separators stay. For example, [sep, sep, header, A] becomes [header, A].
                return _items
                    .SkipWhile(it =>
                    {
                        var isSeparator = it as IMagnetoMenuSeparatorViewModel;
                        return isSeparator != null && !isSeparator.IsHeader;
                    })
                    .ToList();
            }

            private void Add(IMagnetoMenuItemViewModel item)
            {
                if (_items == null)
                {
                    _items = new List<IMagnetoMenuItemViewModel>();
                }

                // The index of the current last item, or -1 when the list is empty, so the old
                // tail gets linked to the first new item.
                var lastUpdateItemIndex = _items.Count - 1;
                _items.Add(item);
                UpdateNextLinks(lastUpdateItemIndex);
            }

            private void Add(IEnumerable<IMagnetoMenuItemViewModel> items)
            {
                if (_items == null)
                {
                    _items = new List<IMagnetoMenuItemViewModel>();
                }

                var lastUpdateItemIndex = _items.Count - 1;
                _items.AddRange(items);
                UpdateNextLinks(lastUpdateItemIndex);
            }

            private void UpdateNextLinks(int lastUpdateItemIndex)
            {
                // Math.Max turns -1 into 0. Example: with 3 items (last index 2) and 2 appended, i
                // runs from 2 to 3 and links items[2]→items[3] and items[3]→items[4]. The new last
                // item's NextInList is not set here.
                for (var i = Math.Max(lastUpdateItemIndex, 0); i < _items.Count - 1; i++)
                {
                    _items[i].NextInList = _items[i + 1];
                }
            }
        }
    }
}
