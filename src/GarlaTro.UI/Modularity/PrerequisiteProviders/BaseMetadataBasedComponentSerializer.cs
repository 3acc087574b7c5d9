/*
 * Rebuilds a UI component's content from saved state, and produces saved state from live content,
 * guided by the metadata attached to the component. Both public methods walk that metadata with a
 * private visitor, which records the content-factory prerequisite, the declared parameter type and
 * any fixed parameter value. Loading turns the serialized parameter back into an object and hands
 * it, with the factory task, to the subclass. Saving calls one of three subclass hooks, chosen by
 * whether a parameter type exists and where its value can be found.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using Newtonsoft.Json.Linq;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using BrariVan.Common.Extensions;
using GarlaTro.UI;

namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    public abstract class BaseMetadataBasedComponentSerializer<TContent, TComponentState> : IComponentStateSerializer<TContent, TComponentState>
    {
        private readonly StateKey<TComponentState> _contentStateKey;
        private readonly IPrerequisiteRepository _prerequisiteRepository;
        private readonly IStateHandler _stateHandler;

        protected BaseMetadataBasedComponentSerializer(StateKey<TComponentState> contentStateKey,
            IPrerequisiteRepository prerequisiteRepository, IStateHandler stateHandler)
        {
            _contentStateKey = contentStateKey;
            _prerequisiteRepository = prerequisiteRepository;
            _stateHandler = stateHandler;
        }

        public Task<TContent> LoadAsync(IUiComponent component, TComponentState componentState)
        {
            ComponentMetadata metadata;
            if (!component.TryGetController(out metadata))
            {
                return ThreadingExtensions.FromException<TContent>(
                    new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "There is no metadata for component '{0}' to restore layout.", component.ComponentKey)));
            }

            var visitor = new ContentParameterVisitor();
            metadata.Accept(visitor);
            // Without a declared parameter type nothing is read and the factory gets null;
            // otherwise the subclass extracts the stored JSON and ReadParameterValue turns it into
            // an instance of that type.
            var parameterValue = visitor.ParameterType != null
                ? ReadParameterValue(componentState, ExtractSerializedParameterValue(componentState),
                    visitor.ParameterType)
                : null;

            // The factory prerequisite is requested but not awaited here; the subclass receives
            // the pending task and decides when to wait on it.
            return CreateContentAsync(component, componentState,
                _prerequisiteRepository.GetValueAsync<IFactory<IController, object, object>>(visitor.ContentPrerequisite),
                parameterValue);
        }

        public Task<Container<TComponentState>> SaveAsync(IUiComponent component, TContent content)
        {
            ComponentMetadata metadata;
            if (!component.TryGetComponentMetadata(out metadata))
            {
                return ThreadingExtensions.FromException<Container<TComponentState>>(
                    new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "There is no metadata for component '{0}' to save layout.", component.ComponentKey)));
            }

            var visitor = new ContentParameterVisitor();
            metadata.Accept(visitor);
            // Case one: the content takes no parameter, so only its own state is saved.
            if (visitor.ParameterType == null)
            {
                return SaveComponentStateWithoutParameterAsync(component, content);
            }

            // Case two: the metadata fixes the parameter value, so it is serialized straight from
            // the metadata.
            if (visitor.ParameterValue.HasValue)
            {
                return SaveComponentStateWithParameterAsync(component, content,
                    WriteParameterValue(visitor.ParameterType, visitor.ParameterValue.Value));
            }

            // Case three: the value is recovered from the state the component was originally
            // created from. This failure is thrown synchronously, unlike the faulted tasks
            // returned for missing metadata.
            IOriginalContentStatePart originalPart;
            if (!component.TryGetController(out originalPart) || originalPart.OriginalContentState == null)
            {
                throw new InvalidOperationException(string.Format(
                    "Can not save layout for component '{0}' since it is not possible to define parameter value which was used for component creation.",
                    component.ComponentKey));
            }

            // The original state is read with the same key as component state, so the subclass can
            // take the serialized parameter back out of it.
            var originalContentStateTask =
                _stateHandler.ReadStateAsync(_contentStateKey, originalPart.OriginalContentState);

            return SaveComponentStateWithOriginalParameterAsync(component, content, originalContentStateTask,
                visitor.ParameterType);
        }

        /// <summary>
        /// Deserializes the JObject into Container&lt;parameterType&gt;, then unwraps its value
        /// through a closed ContainerParameterExtractor. For example, with parameterType string the
        /// JObject becomes a Container&lt;string&gt; and GetValue returns that string as object.
        /// </summary>
        protected virtual object ReadParameterValue(TComponentState componentState, JObject serializedParameter, Type parameterType)
        {
            // A declared parameter type with no stored parameter JSON fails here rather than
            // yielding null.
            Guard.ArgumentIsNotNull(serializedParameter, "serializedParameter");

            var container = serializedParameter.ToObject(typeof(Container<>).MakeGenericType(parameterType));

            // The nested extractor is generic over the outer class's type parameters as well, so
            // all three type arguments are supplied, outer ones first.
            return ((ContainerParameterExtractor)Activator.CreateInstance(
                typeof(ContainerParameterExtractor<>).MakeGenericType(typeof(TContent), typeof(TComponentState), parameterType), container)).GetValue();
        }

        /// <summary>
        /// Mirror of ReadParameterValue: wraps the value in Container&lt;parameterType&gt; through
        /// its constructor and serializes that, so the JSON shape matches what loading expects.
        /// </summary>
        protected JObject WriteParameterValue(Type parameterType, object parameterValue)
        {
            return JObject.FromObject(Activator.CreateInstance(typeof(Container<>).MakeGenericType(parameterType),
                parameterValue));
        }

        protected abstract Task<TContent> CreateContentAsync(IUiComponent component, TComponentState componentState,
            Task<IFactory<IController, object, object>> contentFactoryTask,
            object parameterValue);

        protected abstract Task<Container<TComponentState>> SaveComponentStateWithoutParameterAsync(
            IUiComponent component,
            TContent content);

        protected abstract Task<Container<TComponentState>> SaveComponentStateWithParameterAsync(
            IUiComponent component,
            TContent content, JObject serializedParameterValue);

        protected abstract Task<Container<TComponentState>> SaveComponentStateWithOriginalParameterAsync(
            IUiComponent component,
            TContent content, Task<TComponentState> originalContentStateTask, Type parameterType);

        protected abstract JObject ExtractSerializedParameterValue(TComponentState componentState);

        /// <summary>
        /// Shallow visitor that records only the content prerequisite, parameter type and parameter
        /// value; other metadata kinds fall through to the base visitor.
        /// </summary>
        private class ContentParameterVisitor : BaseShallowMetadataVisitor
        {
            private Prerequisite<IFactory<IController, object, object>> _contentPrerequisite;
            private Type _parameterType;
            private Container<object> _parameterValue;

            public override void Visit(ContentMetadata metadata)
            {
                _contentPrerequisite = metadata.Prerequisite;
            }

            public override void Visit(ParameterTypeMetadata metadata)
            {
                _parameterType = metadata.ParameterType;
            }

            public override void Visit(ParameterValueMetadata metadata)
            {
                // The value is kept in a Container so that SaveAsync checks HasValue to learn
                // whether fixed-value metadata was seen before using it.
                _parameterValue = new Container<object>(metadata.ParameterValue);
            }

            public Prerequisite<IFactory<IController, object, object>> ContentPrerequisite
            {
                get { return _contentPrerequisite; }
            }

            public Type ParameterType
            {
                get { return _parameterType; }
            }

            public Container<object> ParameterValue
            {
                get { return _parameterValue; }
            }
        }

        /// <summary>
        /// The non-generic base lets the reflection-created generic extractor be called through a
        /// plain cast.
        /// </summary>
        private abstract class ContainerParameterExtractor
        {
            public abstract object GetValue();
        }

        private class ContainerParameterExtractor<T> : ContainerParameterExtractor
        {
            private readonly Container<T> _valueContainer;

            public ContainerParameterExtractor(Container<T> valueContainer)
            {
                _valueContainer = valueContainer;
            }

            public override object GetValue()
            {
                var valueContainer = _valueContainer;
                return valueContainer.Value;
            }
        }
    }
}
