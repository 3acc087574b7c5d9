using System;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// The <see cref="VisibilityComponentPart"/> implements a standard part for a component - <see cref="IVisibilityComponentPart"/>.
    /// </summary>
    public sealed class VisibilityComponentPart : IVisibilityComponentPart
    {
        /// <summary>
        /// Indicates whether visiblity property was ever changed.
        /// </summary>
        private volatile bool _wasVisibilityChanged;

        /// <summary>
        /// The state of <see cref="Show()"/> and <see cref="Hide"/> methods
        /// </summary>
        private BooleanState _state;

        /// <summary>
        /// Initializes a new instance of the <see cref="VisibilityComponentPart"/> class with <see cref="IsVisible"/> property set to true by default.
        /// </summary>
        public VisibilityComponentPart()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisibilityComponentPart"/> class.
        /// </summary>
        /// <param name="visible">
        /// A component visibility.
        /// </param>
        public VisibilityComponentPart(bool visible)
        {
            _state = new BooleanState(visible);
        }

        /// <inheritdoc />
        public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

        /// <inheritdoc />
        public bool IsVisible => _state.Value;

        /// <inheritdoc />
        public bool WasVisibilityChanged => _wasVisibilityChanged;

        /// <inheritdoc />
        public bool Show() => this.SetAndRaise(oldValue: false, newValue: true);

        /// <inheritdoc />
        public bool Hide() => this.SetAndRaise(oldValue: true, newValue: false);

        /// <summary>
        /// Triggers <see cref="IsVisibleChanged"/> event only if the new state differs from the current state.
        /// </summary>
        /// <returns>
        /// A value indicating whether the property state changed.
        /// </returns>
        private bool SetAndRaise(bool oldValue, bool newValue)
        {
            // TrySetValue fails when the state already holds newValue. A repeated Show or Hide is
            // therefore a no-op that raises nothing and returns false.
            bool success = _state.TrySetValue(newValue);
            if (success)
            {
                // This flag is set only on a real transition. The initial value passed to the
                // constructor never counts as a change.
                _wasVisibilityChanged = true;
                PropertyChangedEventArgs<bool> args =
                    new PropertyChangedEventArgs<bool>(oldValue: oldValue, newValue: newValue);
                // The event is raised after the state and flag are updated, so handlers observe
                // the new IsVisible and WasVisibilityChanged.
                this.RaiseEvent(IsVisibleChanged, args);
            }

            return success;
        }
    }
}
