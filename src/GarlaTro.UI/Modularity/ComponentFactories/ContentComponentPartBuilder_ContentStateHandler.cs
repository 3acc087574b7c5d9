/*
 * Adapts a typed IStateHandler<TState> to the untyped IContentStateHandler. Content must implement
 * IStateOriginator<TState>; otherwise the cast throws InvalidCastException. Getting state reads it
 * from the originator and then writes it to StateData through the handler, and setting state runs
 * the same steps in reverse, chaining each step on the given scheduler and unwrapping the inner
 * task.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    partial class ContentComponentPartBuilder
    {
        private sealed class ContentStateHandler<TState> : IContentStateHandler
        {
            private readonly IStateHandler<TState> _stateHandler;
            private readonly TaskScheduler _scheduler;

            public ContentStateHandler(IStateHandler<TState> stateHandler, TaskScheduler scheduler)
            {
                _stateHandler = stateHandler;
                _scheduler = scheduler;
            }

            /// <inheritdoc />
            public Task<StateData> GetStateAsync(object content)
            {
                // Null content is rejected before the cast.
                Guard.ArgumentIsNotNull(content, nameof(content));

                return ((IStateOriginator<TState>)content)
                    .GetStateAsync()
                    .ContinueWith(task => _stateHandler.WriteAsync(task.Result), _scheduler)
                    .Unwrap(_scheduler);
            }

            /// <inheritdoc />
            public Task SetStateAsync(object content, StateData state)
            {
                Guard.ArgumentIsNotNull(content, nameof(content));
                Guard.ArgumentIsNotNull(state, nameof(state));

                // The cast happens before any asynchronous work, so content of the wrong type
                // throws synchronously to the caller.
                var stateOriginator = (IStateOriginator<TState>)content;

                return _stateHandler.ReadAsync(state)
                    .ContinueWith(task => stateOriginator.SetStateAsync(task.Result), _scheduler)
                    .Unwrap(_scheduler);
            }
        }
    }
}
