/*
 * Attaches content to a UI component while it is being created, and optionally a serializer and a
 * state handler. A ComponentContentMetadataReader visits the context metadata and collects the
 * content factory prerequisite, the parameter and any serializer or state handler tasks. If a
 * state handler was declared and a handler factory is configured, the handler is resolved and
 * assigned first, and content processing waits for it. Content then comes from one of two places:
 * it is deserialized from the context payload through the declared serializer, or it is created by
 * a factory resolved from the prerequisite repository. The result is assigned through the content
 * part factory, and failures go to the context exception strategy and yield a faulted step. The
 * With* methods set fields that are read only during processing, so they must be called before a
 * component is built.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// Represents a component part builder that creates the content for a <see cref="IUiComponent"/>.
    /// </summary>
    public sealed partial class ContentComponentPartBuilder : BaseComponentPartBuilder
    {
        /// <summary>
        /// Required mapping from the component to the part that receives the content; it is set
        /// once by the constructor.
        /// </summary>
        private readonly Func<IUiComponent, IContentComponentPart> _contentPartFactory;
        /// <summary>
        /// Optional; while null, any resolved serializer is used for loading but is not handed to a
        /// part.
        /// </summary>
        private Func<IUiComponent, IContentSerializerPart> _serializerPartFactory;
        /// <summary>
        /// Optional; while null, a declared state handler is neither awaited nor assigned.
        /// </summary>
        private Func<IUiComponent, IContentStateHandlerPart> _stateHandlerPartFactory;

        private ContentComponentPartBuilder(Func<IUiComponent, IContentComponentPart> contentPartFactory)
        {
            _contentPartFactory = contentPartFactory;
        }

        public static ContentComponentPartBuilder Create<TComponent>()
            where TComponent : IContentComponentPart
        {
            // The component itself is cast to TComponent, so a component that does not implement
            // it throws InvalidCastException at processing time, not here.
            return new ContentComponentPartBuilder(component => (TComponent)component);
        }

        public static ContentComponentPartBuilder Create(Func<IUiComponent, IContentComponentPart> partFactory)
        {
            Guard.ArgumentIsNotNull(partFactory, nameof(partFactory));

            return new ContentComponentPartBuilder(partFactory);
        }

        /// <summary>
        /// Returns the same instance for chaining; a second call replaces the earlier factory.
        /// </summary>
        public ContentComponentPartBuilder WithSerializerPart(
            Func<IUiComponent, IContentSerializerPart> partFactory)
        {
            Guard.ArgumentIsNotNull(partFactory, nameof(partFactory));

            _serializerPartFactory = partFactory;

            return this;
        }

        public ContentComponentPartBuilder WithStateHandlerPart(
            Func<IUiComponent, IContentStateHandlerPart> partFactory)
        {
            Guard.ArgumentIsNotNull(partFactory, nameof(partFactory));

            _stateHandlerPartFactory = partFactory;

            return this;
        }

        /// <inheritdoc />
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            // The reader is filled while the metadata visits it, and serializer or handler
            // resolution starts during that visit.
            var reader = new ComponentContentMetadataReader(context, component);

            context.Metadata.Accept(reader);

            // Both conditions are needed: a declared handler with no configured factory is
            // skipped, and content processing goes straight on.
            if (reader.StateHandlerTask != null && _stateHandlerPartFactory != null)
            {
                var methodScheduler = GetTaskFactory(context).Scheduler;

                return reader.StateHandlerTask.ContinueWith(
                    task =>
                    {
                        // If handler resolution failed, task.Result throws here, which faults this
                        // continuation so the next one sees IsFaulted.
                        _stateHandlerPartFactory(component).StateHandler = task.Result;
                    },
                    methodScheduler).ContinueWith(
                        handlerTask =>
                        {
                            if (handlerTask.IsFaulted)
                            {
                                // After a handler fault, content is never created and the caller
                                // gets the faulted step.
                                context.ExceptionStrategy.HandleOrRethrow(handlerTask.Exception);

                                return FaultedStepTask;
                            }

                            // Content processing starts only once the handler has been assigned to
                            // its part.
                            return ProcessAsync(context, component, reader);
                        },
                        methodScheduler).Unwrap(context.TaskFactory.Scheduler);
            }

            return ProcessAsync(context, component, reader);
        }

        /// <summary>
        /// Looks up the resolution context under InstanceContextKey.Empty and registers the
        /// component there as an IUiComponent prerequisite; if no such context exists, nothing is
        /// registered.
        /// </summary>
        private static void RegisterComponentInResolutionContext(ComponentContext context, IUiComponent component)
        {
            if (context.PrerequisiteRepository
                .GetValue(new ContextPrerequisite<IInstanceContextScope>())
                .TryGetContext(InstanceContextKey.Empty, out IResolutionContext resolutionContext))
            {
                resolutionContext.Add(new ContextPrerequisite<IUiComponent>(), component);
            }
        }

        private Task<IPostCreateComponentStep> ProcessAsync(
            ComponentContext context,
            IUiComponent component,
            ComponentContentMetadataReader reader)
        {
            var methodScheduler = GetTaskFactory(context);

            // With no ContentMetadata there is no factory to resolve, so this returns the faulted
            // step without calling the exception strategy.
            if (reader.ContentPrerequisite == null)
            {
                return FaultedStepTask;
            }

            // Registration comes before content creation or deserialization starts.
            RegisterComponentInResolutionContext(context, component);

            // No serializer was declared: the content factory is resolved, EvaluateContent runs on
            // the context task factory, and ProcessSucceeded assigns the result. A fault in either
            // step resurfaces through contentTask.Result in ProcessSucceeded.
            if (reader.SerializerTask == null)
            {
                return
                    context.PrerequisiteRepository.GetValueAsync(reader.ContentPrerequisite)
                        .ContinueWith(
                            contentTask => EvaluateContent(context, component, contentTask.Result, reader.GetParameterValue()),
                            context.TaskFactory)
                        .ContinueWith(
                            contentTask => ProcessSucceeded(context, component, contentTask),
                            methodScheduler);
            }

            // A serializer was declared: wait for it, then pick the payload path or the factory
            // path in the overload below.
            return
                reader.SerializerTask.ContinueWith(
                    task => ProcessAsync(context, component, task, reader),
                    context.TaskFactory)
                    .Unwrap(context.TaskFactory.Scheduler);
        }

        private Task<IPostCreateComponentStep> ProcessAsync(
            ComponentContext context,
            IUiComponent component,
            Task<IContentStateSerializer> serializerTask,
            ComponentContentMetadataReader reader)
        {
            // Also catches the exception that serializerTask.Result rethrows when serializer
            // resolution failed.
            try
            {
                var methodScheduler = GetTaskFactory(context);
                var serializer = serializerTask.Result;

                if (_serializerPartFactory != null)
                {
                    // The serializer is given to its part before any content is loaded.
                    _serializerPartFactory(component).ContentSerializer = serializer;
                }

                // With payload state, content is rebuilt from it; the content factory and the
                // parameter value are not used.
                if (context.PayloadState != null)
                {
                    var payloadTask = serializer.DeserializeState(context.PayloadState);

                    return payloadTask.ContinueWith(
                        task => ProcessSucceeded(context, component, task),
                        methodScheduler);
                }

                // Without payload state, content is created by the factory exactly as on the
                // no-serializer path.
                return
                    context.PrerequisiteRepository.GetValueAsync(reader.ContentPrerequisite)
                        .ContinueWith(
                            contentTask => EvaluateContent(context, component, contentTask.Result, reader.GetParameterValue()),
                            context.TaskFactory)
                        .ContinueWith(
                            contentTask => ProcessSucceeded(context, component, contentTask),
                            methodScheduler);
            }
            catch (Exception ex)
            {
                context.ExceptionStrategy.HandleOrRethrow(ex);

                return FaultedStepTask;
            }
        }

        /// <summary>
        /// Called last on every successful path; contentTask.Result throws when any earlier step
        /// faulted, so such failures end as FaultedStep once the exception strategy handles them.
        /// </summary>
        private IPostCreateComponentStep ProcessSucceeded(
            ComponentContext context,
            IUiComponent component,
            Task<object> contentTask)
        {
            try
            {
                _contentPartFactory(component).Content = contentTask.Result;

                return SucceededStep;
            }
            catch (Exception ex)
            {
                context.ExceptionStrategy.HandleOrRethrow(ex);

                return FaultedStep;
            }
        }

        private object EvaluateContent(
            ComponentContext context,
            IUiComponent component,
            IFactory<IController, object, object> contentFactory,
            object parameterValue)
        {
            // The factory runs inside the default scope of the instance context scope; the scope
            // is disposed when Create returns or throws.
            using (context.PrerequisiteRepository.GetValue(new ContextPrerequisite<IInstanceContextScope>())
                .BeginDefaultScope())
            {
                return contentFactory.Create(component, parameterValue);
            }
        }

        /// <summary>
        /// Extends IContentSerializer with reading content back from StateData, which the payload
        /// path relies on.
        /// </summary>
        private interface IContentStateSerializer : IContentSerializer
        {
            Task<object> DeserializeState(StateData state);
        }
    }
}
