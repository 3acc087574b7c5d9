/*
 * Bridges a typed IComponentStateSerializer to the untyped IContentStateSerializer. To
 * deserialize, the state handler reads TState for the state key and the serializer then loads
 * content for the component. To serialize, the serializer saves the content and the handler writes
 * StateData, or null StateData when the save produced no value. Reading and loading both run
 * inside the default scope of the captured instance context scope.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    partial class ContentComponentPartBuilder
    {
        private sealed class ContentStateSerializer<TContent, TState> : IContentStateSerializer
        {
            private readonly StateKey<TState> _stateKey;
            private readonly IUiComponent _component;
            private readonly TaskScheduler _scheduler;
            private readonly IStateHandler _stateHandler;
            private readonly IComponentStateSerializer<TContent, TState> _serializer;
            private readonly IInstanceContextScope _scope;

            public ContentStateSerializer(
                StateKey<TState> stateKey,
                IUiComponent component,
                IComponentStateSerializer<TContent, TState> serializer,
                IInstanceContextScope scope,
                IStateHandler stateHandler,
                TaskScheduler scheduler)
            {
                _stateKey = stateKey;
                _component = component;
                _serializer = serializer;
                _scope = scope;
                _stateHandler = stateHandler;
                _scheduler = scheduler;
            }

            public Task<object> DeserializeState(StateData stateData)
            {
                // This scope only covers the synchronous start of the read; ReadStateAsync opens
                // it again for the load, which runs later on the scheduler.
                using (_scope.BeginDefaultScope())
                {
                    return _stateHandler.ReadStateAsync(_stateKey, stateData)
                        .ContinueWith(ReadStateAsync, _scheduler)
                        .Unwrap(_scheduler);
                }
            }

            public Task<StateData> SerializeState(object content)
            {
                // Casting to TContent throws if the content is of another type.
                return _serializer.SaveAsync(_component, (TContent)content)
                    .ContinueWith(WriteStateAsync, _scheduler)
                    .Unwrap(_scheduler);
            }

            private Task<object> ReadStateAsync(Task<TState> stateTask)
            {
                using (_scope.BeginDefaultScope())
                {
                    // Rethrows a read failure, which faults the unwrapped task returned by
                    // DeserializeState.
                    var state = stateTask.Result;

                    return _serializer
                        .LoadAsync(_component, state)
                        .ContinueSynchronouslyWith(task => (object)task.Result, _scheduler);
                }
            }

            /// <summary>
            /// An empty container gives a completed task with null StateData, so nothing is written
            /// for this key.
            /// </summary>
            private Task<StateData> WriteStateAsync(Task<Container<TState>> task)
            {
                var container = task.Result;

                return
                    container.HasValue
                        ? _stateHandler.WriteStateAsync(_stateKey, container.Value)
                        : ThreadingExtensions.FromValue((StateData)null);
            }
        }
    }
}
