/*
 * Presents one preference view as a single view component by routing each part query to one of two
 * injected parts, and answering content and controlled-size queries with shared no-op instances.
 * The component itself holds only its availability state.
 */
using GarlaTro.Magneto.UI.Menu.Components;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Preferences
{
    /// <summary>
    /// The view part provides activation, selection, visibility, closing, suspending and input, and
    /// the command part provides the title.
    /// </summary>
    internal sealed class MagnetoPreferenceComponent : BaseViewComponent
    {
        public MagnetoPreferenceComponent(UiKey componentKey, UiKey regionKey, IMagnetoMenuCommandComponent commandPart, IMagnetoPreferenceViewPart viewPart)
            : base(componentKey, regionKey, null)
        {
            // The parts are checked before being stored, because the getters and OnDestroyed below
            // use these fields with no null check of their own.
            Guard.ArgumentIsNotNull(commandPart, "commandPart");
            Guard.ArgumentIsNotNull(viewPart, "viewPart");

            _commandPart = commandPart;
            _viewPart = viewPart;
            // Each component gets its own Availability instance, unlike the content and size
            // answers, which come from static Instance values shared by every component.
            _availability = new Availability();

        }

        public override ITitleComponentPart TitlePart { get { return _commandPart; } }

        public override IAvailability Availability { get { return _availability; } }

        /// <summary>
        /// The same view part object is returned for six part properties, so any state it keeps is
        /// seen through all of them.
        /// </summary>
        public override IActivationComponentPart ActivationPart { get { return _viewPart; } }

        public override ISelectionComponentPart SelectionPart { get { return _viewPart; } }

        public override IVisibilityComponentPart VisibilityPart { get { return _viewPart; } }

        public override ICloseComponentPart ClosePart { get { return _viewPart; } }

        public override ISuspendingComponentPart SuspendingPart { get { return _viewPart; } }

        public override IInputComponentPart InputPart { get { return _viewPart; } }

        public override IContentComponentPart ContentPart { get { return NopContentComponentPart.Instance; } }

        public override IControlledSizeComponentController ControlledSizeController { get { return NopControlledSizeComponentController.Instance; } }

        /// <summary>
        /// The base cleanup runs first, then the view part and the command part are destroyed,
        /// since this component owns both.
        /// </summary>
        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            _viewPart.Destroy();
            _commandPart.Destroy();
        }

        private readonly IMagnetoMenuCommandComponent _commandPart;
        /// <summary>
        /// These fields are readonly and set only in the constructor, so every part getter returns
        /// the same object for the component's whole life.
        /// </summary>
        private readonly IMagnetoPreferenceViewPart _viewPart;
        private readonly IAvailability _availability;
    }
}
