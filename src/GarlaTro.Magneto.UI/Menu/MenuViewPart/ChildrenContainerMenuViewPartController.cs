using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// A menu element with children (a sub menu or a separator group): its children are the
    /// elements of its part's items, and inserting or removing one changes the part.
    /// </summary>
    internal abstract class ChildrenContainerMenuViewPartController : BaseMenuViewPartController, IHaveChildrenMenuElement, IMenuChildrenCollection
    {
        private readonly IMenuViewPartControllerFactory _menuElementFactory;

        protected ChildrenContainerMenuViewPartController(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart viewPart, IMenuViewPartControllerFactory menuElementFactory, IMenuViewPartController parent)
            : base(componentMenuInstanceContext, viewPart, parent)
        {
            _menuElementFactory = menuElementFactory;
        }

        public IMenuChildrenCollection Children => this;

        int IMenuChildrenCollection.Count => Part.Items.Length;

        IEnumerator<IMenuElement> IEnumerable<IMenuElement>.GetEnumerator()
        {
            return Part.Items.Select(item => (IMenuElement)_menuElementFactory.Build(ComponentMenuInstanceContext, item, this)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IMenuElement>)this).GetEnumerator();
        }

        IMenuElement[] IMenuChildrenCollection.InsertItems(IEnumerable<MenuElementDescriptor> children)
        {
            return children.Select(Insert).ToArray();
        }

        ISeparatorMenuElement IMenuChildrenCollection.Insert(SeparatorMenuElementDescriptor child)
        {
            return Add(_menuElementFactory.CreateSeparator(child, ComponentMenuInstanceContext, this));
        }

        ISubMenuElement IMenuChildrenCollection.Insert(SubMenuElementDescriptor child)
        {
            return Add(_menuElementFactory.CreateSubMenu(child, ComponentMenuInstanceContext, this));
        }

        ICommandMenuElement IMenuChildrenCollection.Insert(CommandMenuElementDescriptor child)
        {
            return Add(_menuElementFactory.CreateCommand(child, ComponentMenuInstanceContext, this));
        }

        bool IMenuChildrenCollection.Remove(UiKey key)
        {
            EnsureNotDisposed();
            return ComponentMenuInstanceContext.Synchronized(tracker =>
            {
                IMenuViewPart current = Part;
                IMenuViewPart next;
                int removeIndex;
                if (!current.RemoveItem(key, out next, out removeIndex))
                {
                    return false;
                }
                Part = next;
                tracker.Replace(this, current, next);
                return true;
            });
        }

        private IMenuElement Insert(MenuElementDescriptor child)
        {
            IMenuChildrenCollection children = this;
            if (child is SeparatorMenuElementDescriptor)
            {
                return children.Insert((SeparatorMenuElementDescriptor)child);
            }
            if (child is SubMenuElementDescriptor)
            {
                return children.Insert((SubMenuElementDescriptor)child);
            }
            if (child is CommandMenuElementDescriptor)
            {
                return children.Insert((CommandMenuElementDescriptor)child);
            }
            throw new NotSupportedException(string.Format("Descriptor of type {0} is not supported", child.GetType()));
        }

        private TElement Add<TElement>(MenuViewPartControllerElement<TElement> element)
        {
            EnsureNotDisposed();
            ComponentMenuInstanceContext.Synchronized(tracker =>
            {
                IMenuViewPart current = Part;
                Part = current.InsertItem(element.MenuViewPart);
                tracker.Replace(this, current, Part);
            });
            return element.Element;
        }
    }
}
