using System;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// The menu element of one menu view part. A change gives the part a new model and hands the
    /// old and new part to the menu's change tracker, under the menu's lock.
    /// </summary>
    internal abstract class BaseMenuViewPartController : IMenuViewPartController, IMenuElement
    {
        private readonly IMagnetoComponentMenuInstanceContext _componentMenuInstanceContext;
        private readonly IMenuViewPartController _parent;

        protected BaseMenuViewPartController(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart viewPart, IMenuViewPartController parent)
        {
            _componentMenuInstanceContext = componentMenuInstanceContext;
            _parent = parent;
            Part = viewPart;
        }

        public IMenuViewPartController Parent => _parent;

        public IMenuViewPart Part { get; set; }

        public UiKey Key => Part.Key;

        public string Title
        {
            get { return Part.ComponentModel.Title; }
            set { ChangeModel(model => model.UpdateTitle(value)); }
        }

        public object Icon
        {
            get { return Part.ComponentModel.Icon; }
            set { ChangeModel(model => model.UpdateIcon(value)); }
        }

        protected IMagnetoComponentMenuInstanceContext ComponentMenuInstanceContext => _componentMenuInstanceContext;

        /// <summary>
        /// The menu of a destroyed component takes no more changes.
        /// </summary>
        protected void EnsureNotDisposed()
        {
            var owner = _componentMenuInstanceContext.OwningComponent;
            if (owner != null && owner.IsDestroyed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        private void ChangeModel(Func<Models.IBaseMenuItemModel, Models.IBaseMenuItemModel> change)
        {
            EnsureNotDisposed();
            ComponentMenuInstanceContext.Synchronized(tracker =>
            {
                IMenuViewPart current = Part;
                Part = Part.SetComponentModel(change(Part.ComponentModel));
                tracker.Replace(this, current, Part);
            });
        }
    }
}
