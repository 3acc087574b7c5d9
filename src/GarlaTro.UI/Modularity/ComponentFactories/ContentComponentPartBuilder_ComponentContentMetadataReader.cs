/*
 * Collects, in a single visit of the component metadata, everything the builder needs. Each Visit
 * overload stores its value in a field and overwrites any earlier one, so when a kind appears
 * twice the last one wins. Content and parameter metadata are only recorded, but serializer and
 * state handler metadata start asynchronous resolution at once, wrapped in the nested adapter
 * classes. Fields that were never visited stay null, and the builder treats null as "not
 * declared".
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    partial class ContentComponentPartBuilder
    {
        private sealed class ComponentContentMetadataReader : BaseShallowMetadataVisitor
        {
            private readonly ComponentContext _context;
            private readonly IUiComponent _component;
            /// <summary>
            /// The type and the value are kept apart because GetParameterValue combines them into
            /// the final argument.
            /// </summary>
            private Type _parameterType;
            private object _parameterValue;
            private Prerequisite<IFactory<IController, object, object>> _contentPrerequisite;
            private Task<IContentStateSerializer> _serializerTask;
            private Task<IContentStateHandler> _stateHandlerTask;

            public ComponentContentMetadataReader(ComponentContext context, IUiComponent component)
            {
                _context = context;
                _component = component;
            }

            public Prerequisite<IFactory<IController, object, object>> ContentPrerequisite
            {
                get
                {
                    return _contentPrerequisite;
                }
            }

            public Task<IContentStateSerializer> SerializerTask
            {
                get
                {
                    return _serializerTask;
                }
            }

            public Task<IContentStateHandler> StateHandlerTask
            {
                get
                {
                    return _stateHandlerTask;
                }
            }

            /// <inheritdoc />
            public override void Visit(ContentMetadata metadata)
            {
                _contentPrerequisite = metadata.Prerequisite;
            }

            /// <inheritdoc />
            public override void Visit(ParameterTypeMetadata metadata)
            {
                _parameterType = metadata.ParameterType;
            }

            /// <inheritdoc />
            public override void Visit(ParameterValueMetadata metadata)
            {
                _parameterValue = metadata.ParameterValue;
            }

            /// <inheritdoc />
            public override void Visit<T>(StateHandlerComponentMetadata<T> metadata)
            {
                Guard.ArgumentIsNotNull(metadata, nameof(metadata));

                // Resolves the typed state handler by its state key and wraps it in
                // ContentStateHandler<T> so the builder can work with untyped content; the wrap
                // runs on the context scheduler.
                _stateHandlerTask = _context.PrerequisiteRepository.GetValueAsync(
                    new StateHandlerPrerequisite<T>(metadata.StateKey))
                    .ContinueWith(task => (IContentStateHandler)new ContentStateHandler<T>(task.Result, _context.TaskFactory.Scheduler), _context.TaskFactory.Scheduler);
            }

            /// <inheritdoc />
            public override void Visit<TSerializer, TContent, TState>(ComponentSerializerMetadata<TSerializer, TContent, TState> metadata)
            {
                // The scope is resolved synchronously during the visit and captured, so later
                // deserialization runs in this same scope.
                var scope = _context.PrerequisiteRepository.GetValue(new ContextPrerequisite<IInstanceContextScope>());

                // The resolved serializer is wrapped with the state key, the component, the scope
                // and the context state handler, all of which it needs to read and write state.
                _serializerTask = _context.PrerequisiteRepository.GetValueAsync(metadata.StateSerializerPrerequisite)
                    .ContinueWith(
                        task => (IContentStateSerializer)new ContentStateSerializer<TContent, TState>(metadata.StateKey, _component, task.Result, scope, _context.StateHandler, _context.TaskFactory.Scheduler),
                        _context.TaskFactory.Scheduler);
            }

            /// <summary>
            /// With no declared type the result is null even if a value was set. A set value is
            /// returned as is. A value type with no value gives its default, for example int gives
            /// 0, and a reference type gives null.
            /// </summary>
            public object GetParameterValue()
            {
                if (_parameterType == null)
                {
                    return null;
                }

                if (_parameterValue != null)
                {
                    return _parameterValue;
                }

                return _parameterType.IsValueType ? Activator.CreateInstance(_parameterType) : null;
            }
        }
    }
}
