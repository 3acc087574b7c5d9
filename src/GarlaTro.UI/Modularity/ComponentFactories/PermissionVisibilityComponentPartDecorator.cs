/*
 * Wraps a visibility part so that its visible state follows the combination of that part and an
 * observable permission, raising IsVisibleChanged when the state changes. The subscription made in
 * the constructor lasts until Dispose. Show and Hide set the local state directly, and a later
 * pushed value overrides it.
 */
using System;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class PermissionVisibilityComponentPartDecorator : IVisibilityComponentPart, IDisposable
    {
        private readonly IDisposable _subscription;

        /// <summary>
        /// IsVisible reads this state, and only TrySetValue in SetAndRaise changes it.
        /// </summary>
        private BooleanState _state;

        public PermissionVisibilityComponentPartDecorator(IVisibilityComponentPart visibility, IObservable<bool> observablePermission)
        {
            Guard.ArgumentIsNotNull(visibility, nameof(visibility));
            Guard.ArgumentIsNotNull(observablePermission, nameof(observablePermission));

            _state = new BooleanState();
            _subscription = ComponentPartsHelper.Combine(visibility, observablePermission).Subscribe(OnUpdate);
        }

        #region IVisibilityComponentPart Members

        /// <inheritdoc />
        public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

        /// <inheritdoc />
        public bool IsVisible => _state.Value;

        /// <inheritdoc />
        public bool Show()
        {
            // The event reports false to true whatever the state was before; it is raised only
            // when TrySetValue reports a change.
            return SetAndRaise(false, true);
        }

        /// <inheritdoc />
        public bool Hide()
        {
            return SetAndRaise(true, false);
        }

        #endregion

        #region IDisposable Members

        /// <inheritdoc />
        public void Dispose()
        {
            _subscription.Dispose();
        }

        #endregion

        private void OnUpdate(bool value)
        {
            // The current state is captured as the old value before SetAndRaise replaces it with
            // the pushed value.
            SetAndRaise(_state.Value, value);
        }

        private bool SetAndRaise(bool oldValue, bool newValue)
        {
            var isChanged = _state.TrySetValue(newValue);
            if (isChanged)
            {
                var args = new PropertyChangedEventArgs<bool>(oldValue, newValue);
                this.RaiseEvent(IsVisibleChanged, args);
            }
            return isChanged;
        }
    }
}
