/*
 * Saves and restores content that exposes its own state. That state is stored through the state
 * handler under a dedicated key, inside a ContentStateContainer next to the serialized creation
 * parameter. Loading waits for both the content factory and the stored state, creates the content
 * on the background scheduler and applies the state before handing it back. Each save path fetches
 * the live state, writes it and wraps it with a parameter that is absent, taken from metadata, or
 * copied from the component's original container.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    internal class EmbededStateContentSerializer<TContent,TState> : BaseMetadataBasedComponentSerializer<TContent, ContentStateContainer> where TContent : IStateOriginator<TState>
    {
        private readonly StateKey<TState> _stateKey;
        private readonly IStateHandler _stateHandler;
        private readonly TaskFactory _backgroundTaskFactory;

        public EmbededStateContentSerializer(StateKey<TState> stateKey, IPrerequisiteRepository repository, IStateHandler stateHandler, TaskFactory backgroundTaskFactory)
            : base(WellKnownStateKeys.ContentStateContainerKeyV1, repository, stateHandler)
        {
            _stateKey = stateKey;
            _stateHandler = stateHandler;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        protected override Task<TContent> CreateContentAsync(IUiComponent component, ContentStateContainer componentState,
            Task<IFactory<IController, object, object>> contentFactoryTask, object parameterValue)
        {
            // The factory lookup and the state read run in parallel; reading both Result values
            // inside the continuation makes a fault in either one fault the returned task.
            var getContentAndState = _backgroundTaskFactory.ContinueWhenAll(
                contentFactoryTask, _stateHandler.ReadStateAsync(_stateKey, componentState.ContentState),
                (factory, state) => CreateContentAndApplyState(component, factory.Result, state.Result, parameterValue));

            // The continuation yields a Task<TContent>, so Unwrap flattens the nested task.
            return getContentAndState.Unwrap(_backgroundTaskFactory.Scheduler);
        }

        protected override Task<Container<ContentStateContainer>> SaveComponentStateWithoutParameterAsync(
            IUiComponent component, TContent content)
        {
            // Chain: get the state from the content, write it under the content key, then wrap the
            // written form with no parameter state.
            return content.GetStateAsync().ContinueSynchronouslyWith(t => _stateHandler.WriteStateAsync(_stateKey, t.Result).ContinueSynchronouslyWith(task =>
                new Container<ContentStateContainer>(new ContentStateContainer(task.Result, null)), _backgroundTaskFactory.Scheduler), _backgroundTaskFactory.Scheduler).Unwrap(_backgroundTaskFactory.Scheduler);
        }

        protected override Task<Container<ContentStateContainer>> SaveComponentStateWithParameterAsync(
            IUiComponent component, TContent content, Newtonsoft.Json.Linq.JObject serializedParameterValue)
        {
            return content.GetStateAsync().ContinueSynchronouslyWith(t => SerializeState(t.Result, serializedParameterValue), _backgroundTaskFactory.Scheduler).Unwrap(_backgroundTaskFactory.Scheduler);
        }

        protected override Task<Container<ContentStateContainer>> SaveComponentStateWithOriginalParameterAsync(
            IUiComponent component, TContent content, Task<ContentStateContainer> originalContentStateTask, Type parameterType)
        {
            // Reuses the ParameterState of the original container unchanged, so the parameter the
            // component was created with survives later saves.
            return _backgroundTaskFactory.ContinueWhenAll(originalContentStateTask, content.GetStateAsync(), (originalStateTask, componentStateTask) =>
                 SerializeState(componentStateTask.Result, originalStateTask.Result.ParameterState)).Unwrap(_backgroundTaskFactory.Scheduler);
        }

        protected override Newtonsoft.Json.Linq.JObject ExtractSerializedParameterValue(ContentStateContainer componentState)
        {
            return componentState.ParameterState;
        }

        private Task<TContent> CreateContentAndApplyState(IUiComponent component, IFactory<IController, object, object> contentFactory, TState state, object parameterValue)
        {
            // The factory result must be a TContent, otherwise the cast throws and the load task
            // faults.
            var content = (TContent)contentFactory.Create(component, parameterValue);

            return content.SetStateAsync(state).ContinueSynchronouslyWith(t =>
            {
                // A faulted SetStateAsync is rethrown, so the load fails instead of returning
                // content without its state.
                if (t.Exception != null)
                {
                    throw t.Exception;
                }

                return content;
            }, _backgroundTaskFactory.Scheduler);
        }

        private Task<Container<ContentStateContainer>> SerializeState(TState state,
            Newtonsoft.Json.Linq.JObject serializedParameter)
        {
            return _stateHandler.WriteStateAsync(_stateKey, state).ContinueSynchronouslyWith(t =>
                new Container<ContentStateContainer>(new ContentStateContainer(t.Result, serializedParameter)), _backgroundTaskFactory.Scheduler);
        }
    }
}
