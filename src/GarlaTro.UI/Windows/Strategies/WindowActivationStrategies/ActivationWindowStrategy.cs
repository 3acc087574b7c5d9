/*
 * Wires a window's activation events to a shared activation strategy. Apply checks the controller
 * part's flag and, when it is set, creates a subscription for the window. The subscription
 * registers the component and forwards each IsActive change as OnActivate or OnDeactivate. On
 * Closing it records whether the window was active, and on Closed it asks the strategy to activate
 * the next window only in that case. After that it detaches its handlers and unregisters the
 * component.
 */
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;

using System;
using System.ComponentModel;

namespace GarlaTro.UI.Windows.Strategies.WindowActivationStrategies
{
    internal sealed class ActivationWindowStrategy : IWindowStrategy
    {
        private readonly IWindowActivationStrategy _activationStrategy;

        #region Constructors

        public ActivationWindowStrategy(IWindowActivationStrategy activationStrategy)
        {
            Guard.ArgumentIsNotNull(activationStrategy, nameof(activationStrategy));

            _activationStrategy = activationStrategy;
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            IWindow window = context.ComponentWindow;
            IUiComponent component = context.ComponentController;

            if (context.WindowStrategyControllerPart.ShouldApplyActivationStrategy)
            {
                // The subscription is not stored anywhere; it stays reachable only through the
                // handlers it attaches to the window's events.
                var subscription = new ActivationWindowSubscription(component, window, _activationStrategy);
                subscription.Subscribe();
            }
        }

        #endregion IWindowStrategy

        #region Nested Types

        private sealed class ActivationWindowSubscription
        {
            private readonly IWindow _window;
            private readonly IUiComponent _component;
            private readonly IWindowActivationStrategy _activationStrategy;
            /// <summary>
            /// Captured in the Closing handler so that the Closed handler knows the window's state
            /// before closing.
            /// </summary>
            private bool _isActiveWhenClosing;

            #region Constructors

            public ActivationWindowSubscription(IUiComponent component,
                                                IWindow window,
                                                IWindowActivationStrategy activationStrategy)
            {
                _window = window;
                _component = component;
                _activationStrategy = activationStrategy;
            }

            #endregion Constructors

            #region Methods

            public void Subscribe()
            {
                // Registration comes before the handlers are attached, so OnActivate and
                // OnDeactivate only ever arrive for a registered component.
                _activationStrategy.Register(_component);
                _window.IsActiveChanged += WindowIsActiveChanged;
                _window.Closing += WindowClosing;
                _window.Closed += WindowClosed;
            }

            #endregion Methods

            #region Event Handlers

            private void WindowIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
            {
                if (e.NewValue)
                {
                    _activationStrategy.OnActivate(_component);
                }
                else
                {
                    _activationStrategy.OnDeactivate(_component);
                }
            }

            private void WindowClosing(object sender, CancelEventArgs e)
            {
                _isActiveWhenClosing = _window.IsActive;
            }

            private void WindowClosed(object sender, EventArgs e)
            {
                // Closing a background window leaves activation alone; only closing the active
                // window passes activation on to another window.
                if (_isActiveWhenClosing)
                {
                    _activationStrategy.ActivateNextWindow(_component);
                }

                // Closed is the only place where the subscription detaches, so a window that never
                // closes stays registered.
                Unsubscribe();
            }

            #endregion Event Handlers

            #region Helper Methods

            private void Unsubscribe()
            {
                _window.IsActiveChanged -= WindowIsActiveChanged;
                _window.Closing -= WindowClosing;
                _window.Closed -= WindowClosed;

                // Unregistering after detaching reverses the order used in Subscribe, so no
                // activation event reaches an unregistered component.
                _activationStrategy.Unregister(_component);
            }

            #endregion Helper Methods
        }

        #endregion Nested Types
    }
}
