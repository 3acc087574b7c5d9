/*
 * Adapts a strongly typed view to the untyped portlet state handler contract. Supports tests the
 * content's type, and Save casts the view and forwards it to the typed Save. Load asks the service
 * provider for a new view, lets the subclass fill it from the layout section and returns it as a
 * FrameworkElement. OverrideDescriptor returns the descriptor unchanged unless a subclass
 * overrides it.
 */
using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.Contracts.Layout
{
    public abstract class PortletStateHandlerBase<TView> : IPortletStateHandler
    {
        private readonly IServiceProvider<TView> _viewServiceProvider;

        protected PortletStateHandlerBase(IServiceProvider<TView> viewServiceProvider)
        {
            Guard.ArgumentIsNotNull(viewServiceProvider, "viewServiceProvider");
            _viewServiceProvider = viewServiceProvider;
        }

        public abstract string Name
        {
            get;
        }

        public bool Supports(object content)
        {
            return content is TView;
        }

        protected abstract void Save(ILayoutSection section, TView view);

        public void Save(ILayoutSection section, object view)
        {
            // A view that is not a TView makes this cast throw InvalidCastException; calling
            // Supports first avoids that.
            Save(section, (TView) view);
        }

        protected abstract void Load(Guid portletId, ILayoutSection section, TView view);

        public FrameworkElement Load(Guid portletId, ILayoutSection section)
        {
            TView view = _viewServiceProvider.GetService();
            Load(portletId, section, view);

            // The as-cast yields null when the view is not a FrameworkElement.
            return view as FrameworkElement;
        }

        public virtual PortletDescriptor OverrideDescriptor(PortletDescriptor descriptor)
        {
            return descriptor;
        }
    }
}
