/*
 * Turns a state-handler prerequisite into a typed IStateHandler<T> bound to that prerequisite's
 * StateKey, backed by one untyped IStateHandler. GetValue casts the prerequisite and lets it
 * accept a fresh visitor. The visitor's generic Visit recovers the state type and builds an
 * adapter whose reads and writes go through the shared handler with the key. The adapter comes
 * back as object.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Prerequisites;
using IPrerequisite = GarlaTro.Contracts.Prerequisites.IPrerequisite;
using ISyncPrerequisiteProvider = GarlaTro.Contracts.Prerequisites.ISyncPrerequisiteProvider<object>;

namespace GarlaTro.UI.StateSerialization
{
    internal sealed class StateHandlerPrerequisiteProvider : ISyncPrerequisiteProvider
    {
        private readonly IStateHandler _stateHandler;

        public StateHandlerPrerequisiteProvider( IStateHandler stateHandler )
        {
            Guard.ArgumentIsNotNull( stateHandler, "stateHandler" );
            _stateHandler = stateHandler;
        }

        public object GetValue( IPrerequisite prerequisite )
        {
            // A new visitor for each call, so concurrent calls share no result field.
            var visitor = new StateHandlerPrerequisiteVisitor( _stateHandler );
            ( (IStateHandlerPrerequisite)prerequisite ).Accept( visitor );

            // Stays null if Accept never calls Visit.
            return visitor.Handler;
        }

        private class StateHandlerPrerequisiteVisitor : IStateHandlerPrerequisiteVisitor
        {
            private readonly IStateHandler _stateHandler;
            private object _handler;

            public StateHandlerPrerequisiteVisitor( IStateHandler stateHandler )
            {
                _stateHandler = stateHandler;
            }

            public object Handler
            {
                get { return _handler; }
            }

            /// <summary>
            /// The generic parameter is what lets an untyped prerequisite yield an adapter typed to
            /// its TState.
            /// </summary>
            public void Visit<TState>( StateHandlerPrerequisite<TState> prerequisite )
            {
                _handler = new StateHandlerAdapter<TState>( _stateHandler, prerequisite.Key );
            }

            /// <summary>
            /// Forwards typed reads and writes to the untyped handler, always passing the captured
            /// key.
            /// </summary>
            private class StateHandlerAdapter<T> : IStateHandler<T>
            {
                private readonly IStateHandler _stateHandler;
                private readonly StateKey<T> _stateKey;

                public StateHandlerAdapter( IStateHandler stateHandler, StateKey<T> stateKey )
                {
                    _stateHandler = stateHandler;
                    _stateKey = stateKey;
                }

                public Task<T> ReadAsync( StateData serialized )
                {
                    return _stateHandler.ReadStateAsync<T>( _stateKey, serialized );
                }

                public Task<StateData> WriteAsync( T state )
                {
                    return _stateHandler.WriteStateAsync<T>( _stateKey, state );
                }
            }
        }
    }
}
