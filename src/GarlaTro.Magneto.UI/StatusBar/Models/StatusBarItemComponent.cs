/*
 * Models a single status bar item: most of its component parts are shared no-op instances, while
 * the availability, title and content parts are created per item in the constructor. The style and
 * visibility part are filled in afterwards by the status bar item factory, and both setters call
 * ValidateIsFrozen first, so they are meant to be assigned before the component is frozen. When
 * the component is destroyed, it disposes the visibility part if that part is disposable.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ValidationRules;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.Magneto.UI.StatusBar.Models
{
    internal sealed class StatusBarItemComponent : BaseViewComponent, IStatusBarItemComponent
    {
        #region Overrided properties

        public override IAvailability Availability { get { return _availability; } }
        public RegionStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                ValidateIsFrozen();
                _style = value;
            }
        }
        public override IActivationComponentPart ActivationPart { get { return NopActivationComponentPart.Instance; } }
        public override ISelectionComponentPart SelectionPart { get { return NopSelectionComponentPart.Instance; } }
        /// <summary>
        /// Null until InternalVisibilityPart is assigned; the factory sets it during
        /// initialization, after the observable permission exists.
        /// </summary>
        public override IVisibilityComponentPart VisibilityPart { get { return _visibilityComponentPart; } }
        /// <summary>
        /// Write-only and absent from the interface, so the visibility part can only be set through
        /// the concrete class; the factory uses it to install a permission-aware decorator.
        /// </summary>
        public IVisibilityComponentPart InternalVisibilityPart { set { ValidateIsFrozen(); _visibilityComponentPart = value; } }
        public override IControlledSizeComponentController ControlledSizeController { get { return NopControlledSizeComponentController.Instance; } }
        public override ICloseComponentPart ClosePart { get { return NopCloseComponentPart.Instance; } }
        public override ISuspendingComponentPart SuspendingPart { get { return NopSuspendingComponentPart.Instance; } }
        public override IContentComponentPart ContentPart { get { return _componentPart; } }
        public override IInputComponentPart InputPart { get { return NopInputComponentPart.Instance; } }
        public override ITitleComponentPart TitlePart { get { return _titleComponentPart; } }


        #endregion Overrided properties

        #region Overrided methods

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            // Base teardown runs first; the `as` cast yields null both when the part is not
            // disposable and when none was ever assigned, and the null-conditional call covers
            // both cases.
            var disposable = _visibilityComponentPart as IDisposable;
            disposable?.Dispose();
        }

        #endregion Overrided methods


        #region Construction

        public StatusBarItemComponent(UiKey componentKey, UiKey regionKey)
            : base(componentKey, regionKey, null)
        {
            _availability = new Availability();
            _titleComponentPart = new TitleComponentPart();
            _componentPart = new ContentComponentPart();
        }
        #endregion Construction

        #region Fields

        private readonly IAvailability _availability;
        private readonly ITitleComponentPart _titleComponentPart;
        private readonly IContentComponentPart _componentPart;
        private RegionStyle _style;
        private IVisibilityComponentPart _visibilityComponentPart;

        #endregion Fields
    }
}
