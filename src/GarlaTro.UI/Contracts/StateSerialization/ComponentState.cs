/*
 * Pairs the saved state of a component's container with the saved state of its payload, so both
 * are stored and restored as one value.
 */
using BrariVan.Common;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    public sealed class ComponentState
    {
        #region Constructors and Destructors

        /// <summary>
        /// Only the container state is checked; a null payloadState is accepted and returned as
        /// null, so readers must handle a component saved without payload.
        /// </summary>
        public ComponentState(StateData componentContainerState, StateData payloadState)
        {
            Guard.ArgumentIsNotNull(componentContainerState, "componentContainerState");

            this._componentContainerState = componentContainerState;
            this._payloadState = payloadState;
        }

        #endregion

        #region Fields

        private readonly StateData _componentContainerState;

        private readonly StateData _payloadState;

        #endregion

        #region Properties

        public StateData ComponentContainerState
        {
            get
            {
                return this._componentContainerState;
            }
        }

        public StateData PayloadState
        {
            get
            {
                return this._payloadState;
            }
        }

        #endregion
    }
}
