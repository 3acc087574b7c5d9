/*
 * Fills a newly created UI component with content. It reads the component's metadata, shows an
 * optional waiting placeholder, checks the required permission, and then builds either the real
 * content or a faulted placeholder. Real content comes from a content factory prerequisite or,
 * when serializer metadata exists and the component is restored from layout, from a factory that
 * loads stored state. Every piece of content, placeholder or real, is passed with its view to the
 * build callback. Optional callbacks receive the state serializer adapter and whether content was
 * permitted.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// Post-create step. Only the build callback is required; the placeholder factory and the
    /// serializer and permission callbacks may be null, and each is then skipped.
    /// </summary>
    public sealed class ContentBuilderStep: IPostCreateComponentStep
    {
        #region Fields

        /// <summary>
        /// When null, no waiting or faulted placeholder is built and the matching helpers yield
        /// false.
        /// </summary>
        private readonly IContentPlaceholderFactory _placeholderFactory;
        /// <summary>
        /// Receives the context, component, content object and its view. It is invoked for the
        /// waiting placeholder, the faulted placeholder and the real content, so one component can
        /// see it called more than once.
        /// </summary>
        private readonly Func<ComponentContext, IUiComponent, object, FrameworkElement, Task> _buildAction;
        /// <summary>
        /// Invoked only when serializer metadata exists and the serializer task completes without
        /// an exception.
        /// </summary>
        private readonly Action<ComponentContext, IUiComponent, IContentSerializer> _serializerAction;
        /// <summary>
        /// Called with true just before real content is created, and with false whenever faulted
        /// content is set.
        /// </summary>
        private readonly Action<ComponentContext, IUiComponent, bool> _permissionAction;

        #endregion

        /// <summary>
        /// Overload without placeholder, serializer or permission handling.
        /// </summary>
        public ContentBuilderStep(Func<ComponentContext, IUiComponent, object, FrameworkElement, Task> buildAction)
            : this(buildAction, null, null, null) { }

        public ContentBuilderStep(Func<ComponentContext, IUiComponent, object, FrameworkElement, Task> buildAction,
            IContentPlaceholderFactory placeholderFactory,
            Action<ComponentContext, IUiComponent, IContentSerializer> serializerAction,
            Action<ComponentContext, IUiComponent, bool> permissionAction)
        {
            Guard.ArgumentIsNotNull(buildAction, "buildAction");

            _serializerAction = serializerAction;
            _permissionAction = permissionAction;
            _placeholderFactory = placeholderFactory;
            _buildAction = buildAction;
        }

        #region Step implementation

        /// <summary>
        /// Result depends on the placeholder. If a waiting placeholder was built (true), the
        /// returned task finishes once it is shown, and real content keeps building on its own.
        /// Otherwise (false) the returned task is the real content task itself.
        /// </summary>
        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            Guard.ArgumentIsNotNull(context, "context");
            Guard.ArgumentIsNotNull(component, "component");

            if (context.ExistingComponent != null)
            {
                // No need to build content again, previously built content will be used.
                return ThreadingExtensions.TrueTask;
            }

            // Registers the component in the scope's empty-key resolution context before any
            // content factory runs.
            RegisterComponentInResolutionContext(context, component);

            // Collects permission, parameter, serializer, content and view prerequisites from the
            // metadata in one pass.
            var reader = new MetadataVisitor();
            context.Metadata.Accept(reader);

            // The waiting placeholder is started first and runs alongside the permission check.
            Task<bool> waitingContentTask = SetWaitingContentAsync(context, component);

            // Without permission metadata this is TruePrerequisite, so content is permitted.
            Task<bool> permissionTask = context.PrerequisiteRepository.GetIsPermittedAsync(reader.Permission);

            // Waiting for both tasks means the placeholder's build callback finishes before real
            // or faulted content is passed on; tasks[0] is the permission result.
            Task contentTask = context.TaskFactory.ContinueWhenAll(new[] { permissionTask, waitingContentTask },
                tasks => tasks[0].Result ? BuildContentAsync(context, component, reader) :
                    SetFaultedContentAsync(context, component))
                .Unwrap(context.TaskFactory.Scheduler);
            
            return waitingContentTask.ContinueWith(task => task.Result ? ThreadingExtensions.TrueTask : contentTask, context.TaskFactory.Scheduler)
                .Unwrap(context.TaskFactory.Scheduler);
        }

        #endregion

        #region Builder helpers

        /// <summary>
        /// A FrameworkElement content object is used as its own view. Anything else, including
        /// null, is wrapped in a non-focusable ContentControl created on the UI task factory.
        /// </summary>
        private static Task<FrameworkElement> CreateContentViewAsync(ComponentContext context, object content)
        {
            var view = content as FrameworkElement;
            if (view != null)
            {
                return ThreadingExtensions.FromValue(view);
            }

            // UI elements should be built on UI thread.
            return context.UiTaskFactory.StartNew<FrameworkElement>(() =>
            {
                var content_control = new ContentControl
                    {
                        Focusable = false,
                    };

                // Null content yields an empty ContentControl with no template reference.
                if (content != null)
                {
                    // Generate resource key name from type passed to factory.
                    Type contentType = content.GetType();

                    // Pattern: content(as resource key):contentType(as type)
                    var contentKey = new ComponentResourceKey(contentType, contentType);

                    // Set placeholder as template resource, this enables content view override from resources.
                    content_control.SetResourceReference(ContentControl.ContentTemplateProperty, contentKey);
                    // The template is bound by resource reference, so a matching resource added
                    // later still applies.
                    content_control.Content = content;
                }

                return content_control;
            });
        }

        /// <summary>
        /// Nothing is registered if the scope has no context under InstanceContextKey.Empty.
        /// </summary>
        private static void RegisterComponentInResolutionContext(ComponentContext context, IUiComponent component)
        {
            IResolutionContext resolutionContext;
            if (context.PrerequisiteRepository.GetValue(new ContextPrerequisite<IInstanceContextScope>())
                .TryGetContext(InstanceContextKey.Empty, out resolutionContext))
            {
                resolutionContext.Add(new ContextPrerequisite<IUiComponent>(), component);
            }
        }

        /// <summary>
        /// Resolves a content factory, builds content with it and, when serializer metadata exists,
        /// also prepares the serializer. The returned task waits for both.
        /// </summary>
        private Task BuildContentAsync(ComponentContext context, IUiComponent component, MetadataVisitor reader)
        {
            // Please review ContentSerializerVisitor class for detailed info on serializer handling.
            ContentSerializerVisitor serializerVisitor = null;
            if (reader.SerializerMetadata != null)
            {
                // The layout-restore flag decides whether the visitor also builds a factory that
                // loads content from stored state.
                serializerVisitor = new ContentSerializerVisitor(component, context, context.IsRestoredFromLayout);
                reader.SerializerMetadata.Accept(serializerVisitor);
            }

            Task<IFactory<IController, object, object>> contentFactoryTask;

            // Outside a layout restore, ComponentContentFactoryTask stays null and the plain
            // content prerequisite is used.
            if (serializerVisitor != null && serializerVisitor.ComponentContentFactoryTask != null)
            {
                // Serializer will deserialize required data on component parameters, this allows factory
                // to build new content instance base on result state.
                contentFactoryTask = serializerVisitor.ComponentContentFactoryTask;
            }
            else
            {
                // Use content factory only. The same thing here is that component factory wraps it and produces
                // proper content view with parameters.
                contentFactoryTask = context.PrerequisiteRepository.GetValueAsync(reader.ContentPrerequisite);
            }

            // A content view prerequisite selects the overload whose view comes from a view
            // factory instead of a generated ContentControl.
            Task contentTask = reader.ContentViewPrerequisite != null
                ? SetContentAsync(context, component, reader, contentFactoryTask,
                    context.PrerequisiteRepository.GetValueAsync(reader.ContentViewPrerequisite))
                : SetContentAsync(context, component, reader, contentFactoryTask);

            if (serializerVisitor == null)
            {
                return contentTask;
            }

            Task serializerTask = SetSerializerAsync(context, component, serializerVisitor.ContentSerializerTask);
            // The empty continuation finishes after both tasks end, whatever their outcome.
            return context.TaskFactory.ContinueWhenAll(new[] { contentTask, serializerTask }, _ => { });
        }

        /// <summary>
        /// Creates content with the factory, wraps it in a view, and passes both to the build
        /// callback. Any failure along that chain is routed to the exception strategy and then to
        /// faulted content.
        /// </summary>
        private Task SetContentAsync(ComponentContext context, IUiComponent component, MetadataVisitor reader,
            Task<IFactory<IController, object, object>> contentFactoryTask)
        {
            // The destroyed flag is checked once, at call time.
            if (component.IsDestroyed)
            {
                // No need to set content if component already destroyed.
                return ThreadingExtensions.TrueTask;
            }

            // The scope is looked up now, before the factory task completes.
            IInstanceContextScope scope = context.PrerequisiteRepository.GetValue(
                        new ContextPrerequisite<IInstanceContextScope>());

            return contentFactoryTask.ContinueWith(task =>
            {
                SetPermission(context, component, true);

                IFactory<IController, object, object> contentFactory = task.Result;

                object content;
                // Content is created inside the default instance context scope, which is disposed
                // right after creation.
                using (scope.BeginDefaultScope())
                {
                    // We use controller to allow future states access in content factory.
                    content = contentFactory.Create(component, reader.GetParameterValue());
                }

                // UI elements creation should be executed on UI thread.
                return CreateContentViewAsync(context, content)
                    .ContinueWith(viewTask => _buildAction.Invoke(context, component, content, viewTask.Result),
                        context.TaskFactory)
                    .Unwrap(context.TaskFactory.Scheduler);
            }, context.TaskFactory).Unwrap(context.TaskFactory.Scheduler).ContinueWith(task =>
            {
                // Exceptions from the factory task, the content factory, view creation or the
                // build callback all arrive here.
                if (task.Exception != null)
                {
                    context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                    return SetFaultedContentAsync(context, component);
                }

                return ThreadingExtensions.TrueTask;
            }, context.TaskFactory.Scheduler)
                .Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Variant where a view factory builds the view from the same parameter. The content
        /// becomes the view's DataContext, and no ContentControl wrapper is used.
        /// </summary>
        private Task SetContentAsync(ComponentContext context, IUiComponent component, MetadataVisitor reader,
            Task<IFactory<IController, object, object>> contentFactoryTask, Task<IFactory<object, FrameworkElement>> contentViewFactoryTask)
        {
            if (component.IsDestroyed)
            {
                // No need to set content if component already destroyed.
                return ThreadingExtensions.TrueTask;
            }

            IInstanceContextScope scope = context.PrerequisiteRepository.GetValue(
                        new ContextPrerequisite<IInstanceContextScope>());

            return contentFactoryTask.ContinueWith(task =>
            {
                SetPermission(context, component, true);

                // Read once and shared, so the view factory and the content factory receive the
                // same parameter object.
                object parameter = reader.GetParameterValue();

                // View creation is scheduled on the UI task factory before the content is created.
                Task<FrameworkElement> contentViewTask = contentViewFactoryTask.ContinueWith(
                    factoryTask => factoryTask.Result.Create(parameter), context.UiTaskFactory);

                IFactory<IController, object, object> contentFactory = task.Result;
                // As in the other overload, the content here is created inside the default
                // instance context scope.
                object content;
                using (scope.BeginDefaultScope())
                {
                    content = contentFactory.Create(component, parameter);
                }

                // UI elements creation should be executed on UI thread.
                return contentViewTask.ContinueWith(viewTask =>
                    {
                        FrameworkElement view = viewTask.Result;
                        // DataContext is set before the build callback sees the view.
                        view.DataContext = content;
                        return _buildAction.Invoke(context, component, content, view);
                    }, context.UiTaskFactory)
                    .Unwrap(context.TaskFactory.Scheduler);
            }, context.TaskFactory).Unwrap(context.TaskFactory.Scheduler).ContinueWith(task =>
            {
                // As in the other overload, any failure leads to the exception strategy and then
                // to faulted content.
                if (task.Exception != null)
                {
                    context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                    return SetFaultedContentAsync(context, component);
                }

                return ThreadingExtensions.TrueTask;
            }, context.TaskFactory.Scheduler)
                .Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Reports false to the permission callback, then builds the faulted placeholder. It yields
        /// false when no placeholder is produced, and true after the build callback's task
        /// finishes.
        /// </summary>
        private Task<bool> SetFaultedContentAsync(ComponentContext context, IUiComponent component)
        {
            SetPermission(context, component, false);

            // A missing placeholder factory and a factory that returns null are handled alike.
            Task<object> contentTask = _placeholderFactory != null ? _placeholderFactory.CreateFaultedContentAsync(
                context, component) : null;

            if (contentTask == null)
            {
                return ThreadingExtensions.FalseTask;
            }

            // The build callback's task is mapped to true, meaning placeholder content was
            // delivered.
            return contentTask.ContinueWith(task =>
                {
                    object content = task.Result;
                    return CreateContentViewAsync(context, content)
                        .ContinueWith(contentViewTask => _buildAction.Invoke(context, component, content, contentViewTask.Result), context.TaskFactory)
                        .Unwrap(context.TaskFactory.Scheduler);
                }, context.TaskFactory)
                .Unwrap(context.TaskFactory.Scheduler)
                .ContinueSynchronouslyWith(_ => true, context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Builds the waiting placeholder the same way. A true result tells ExecuteAsync that
        /// something is already on screen.
        /// </summary>
        private Task<bool> SetWaitingContentAsync(ComponentContext context, IUiComponent component)
        {
            Task<object> contentTask = _placeholderFactory != null ? _placeholderFactory.CreateWaitingContentAsync(
                context, component) : null;

            if (contentTask == null)
            {
                return ThreadingExtensions.FalseTask;
            }

            return contentTask.ContinueWith(task =>
                {
                    object content = task.Result;
                    return CreateContentViewAsync(context, content)
                        .ContinueWith(contentViewTask => _buildAction.Invoke(context, component, content, contentViewTask.Result), context.TaskFactory)
                        .Unwrap(context.TaskFactory.Scheduler);
                }, context.TaskFactory)
                .Unwrap(context.TaskFactory.Scheduler)
                .ContinueSynchronouslyWith(_ => true, context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Does nothing when no permission callback was supplied.
        /// </summary>
        private void SetPermission(ComponentContext context, IUiComponent component, bool isPermitted)
        {
            if (_permissionAction != null)
            {
                _permissionAction(context, component, isPermitted);
            }
        }

        /// <summary>
        /// Passes the resolved serializer adapter to the serializer callback. The returned task
        /// does not carry the serializer's fault forward.
        /// </summary>
        private Task SetSerializerAsync(ComponentContext context, IUiComponent component,
            Task<IContentSerializer> contentSerializerTask)
        {
            return contentSerializerTask.ContinueWith(task =>
                {
                    // A faulted serializer task goes to the exception strategy instead of the
                    // callback.
                    if (task.Exception != null)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                        return;
                    }

                    IContentSerializer serializer = task.Result;
                    if (_serializerAction != null)
                    {
                        // Serializer callback is not triggered if exception occurs in serializer factory.
                        _serializerAction(context, component, serializer);
                    }
                }, context.TaskFactory);
        }

        #endregion

        #region ContentSerializerVisitor class

        /// <summary>
        /// Acts only on ComponentSerializerMetadata. It creates a serializer adapter task and, when
        /// asked, a content factory that loads content from stored state.
        /// </summary>
        private sealed class ContentSerializerVisitor : BaseShallowMetadataVisitor
        {
            private readonly IUiComponent _component;
            private readonly ComponentContext _componentContext;
            /// <summary>
            /// True only when the component is restored from layout.
            /// </summary>
            private readonly bool _buildContentFactory;
            private Task<IFactory<IController, object, object>> _componentContentFactoryTask;
            private Task<IContentSerializer> _contentSerializerTask;

            public ContentSerializerVisitor(IUiComponent component, ComponentContext componentContext,
                bool buildContentFactory)
            {
                _component = component;
                _componentContext = componentContext;
                _buildContentFactory = buildContentFactory;
            }

            public Task<IFactory<IController, object, object>> ComponentContentFactoryTask
            {
                get { return _componentContentFactoryTask; }
            }

            public Task<IContentSerializer> ContentSerializerTask
            {
                get { return _contentSerializerTask; }
            }

            public override void Visit<TSerializer, TContent, TState>(
                ComponentSerializerMetadata<TSerializer, TContent, TState> metadata)
            {
                // Resolved once and shared by the adapter and the state-loading factory.
                Task<TSerializer> serializerTask = _componentContext.PrerequisiteRepository.GetValueAsync(metadata.StateSerializerPrerequisite);

                // Wraps the typed serializer so callers can save state without knowing the content
                // and state types.
                _contentSerializerTask = serializerTask.ContinueSynchronouslyWith(
                    serializer => (IContentSerializer)new ContentSerializerAdapter<TContent, TState>(
                        _component, _componentContext, serializer.Result, metadata.StateKey),
                    _componentContext.TaskFactory.Scheduler);

                if (_buildContentFactory)
                {
                    IInstanceContextScope scope = _componentContext.PrerequisiteRepository.GetValue(
                        new ContextPrerequisite<IInstanceContextScope>());

                    // Completes when both the serializer and the stored state under the metadata's
                    // key are available. The resulting factory ignores its two arguments and
                    // returns the loaded content.
                    _componentContentFactoryTask = _componentContext.TaskFactory.ContinueWhenAll(serializerTask,
                        _componentContext.StateHandler.ReadStateAsync(metadata.StateKey, _componentContext.PayloadState),
                        (serializer, state) => (IFactory<IController, object, object>)new DelegateFactory<IController, object, object>((x1, x2) =>
                        {
                            // Loading runs inside the default scope and waits synchronously on
                            // LoadAsync, so the factory's Create call blocks until loading ends.
                            using (scope.BeginDefaultScope())
                            {
                                // We use controller to allow future states access in content factory.
                                return serializer.Result.LoadAsync(_component, state.Result).Result;
                            }
                        }));
                }
            }

            #region ContentSerializerAdapter class

            /// <summary>
            /// Connects the typed component state serializer to the state handler under one state
            /// key.
            /// </summary>
            private class ContentSerializerAdapter<TContent, TState> : IContentSerializer
            {
                private readonly IUiComponent _component;
                private readonly IStateHandler _stateHandler;
                private readonly IComponentStateSerializer<TContent, TState> _componentStateSerializer;
                private readonly StateKey<TState> _stateKey;
                private readonly TaskFactory _taskFactory;

                public ContentSerializerAdapter(IUiComponent component, ComponentContext componentContext,
                    IComponentStateSerializer<TContent, TState> componentStateSerializer, StateKey<TState> stateKey)
                {
                    _component = component;
                    _stateHandler = componentContext.StateHandler;
                    _componentStateSerializer = componentStateSerializer;
                    _stateKey = stateKey;
                    _taskFactory = componentContext.TaskFactory;
                }

                /// <summary>
                /// Saves the content's state and writes it under the key. It returns a faulted task
                /// for the wrong content type and a null StateData when there is nothing to save.
                /// </summary>
                public Task<StateData> SerializeState(object content)
                {
                    // Null content also fails this check, because null is never an instance of
                    // TContent.
                    if (!(content is TContent))
                    {
                        return ThreadingExtensions.FromException<StateData>(
                            new InvalidOperationException(string.Format("Content object must be convertible to " +
                            "'{0}' type", typeof (TContent))));
                    }

                    // Serialize content state.
                    return _componentStateSerializer.SaveAsync(_component, (TContent)content)
                        .ContinueWith(stateTask =>
                            {
                                // An empty save result writes nothing.
                                if (!stateTask.Result.HasValue)
                                {
                                    // If has no value - do nothing and return succesfully.
                                    return ThreadingExtensions.FromValue<StateData>(null);
                                }

                                return _stateHandler.WriteStateAsync(_stateKey, stateTask.Result.Value);
                            }, _taskFactory.Scheduler)
                        .Unwrap(_taskFactory.Scheduler);
                }
            }

            #endregion
        }

        #endregion

        #region MetadataVisitor class

        /// <summary>
        /// Each Visit overwrites its field, so when several metadata items of one kind are visited,
        /// the last one wins.
        /// </summary>
        private sealed class MetadataVisitor: BaseShallowMetadataVisitor
        {
            /// <summary>
            /// Default permission expression used when no permission metadata is visited.
            /// </summary>
            private BasePrerequisiteExpression _permission = TruePrerequisite.Value;
            private Type _parameterType;
            private object _parameterValue;
            private BaseLeafMetadata _serializerMetadata;
            private Prerequisite<IFactory<IController, object, object>> _contentPrerequisite;
            private Prerequisite<IFactory<object, FrameworkElement>> _contentViewPrerequisite;

            public BasePrerequisiteExpression Permission
            {
                get { return _permission; }
            }

            public BaseLeafMetadata SerializerMetadata
            {
                get { return _serializerMetadata; }
            }

            public Prerequisite<IFactory<IController, object, object>> ContentPrerequisite
            {
                get { return _contentPrerequisite; }
            }

            public Prerequisite<IFactory<object, FrameworkElement>> ContentViewPrerequisite
            {
                get { return _contentViewPrerequisite; }
            }

            public override void Visit<TSerializer, TContent, TState>(
                ComponentSerializerMetadata<TSerializer, TContent, TState> metadata)
            {
                _serializerMetadata = metadata;
            }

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
                _parameterValue = metadata.ParameterValue;
            }

            public override void Visit(PermissionComponentMetadata metadata)
            {
                _permission = metadata.RequiredPrerequisiteExpression;
            }

            public override  void Visit(ContentViewMetadata metadata)
            {
                _contentViewPrerequisite = metadata.Prerequisite;
            }

            #region Helpers

            /// <summary>
            /// Builds the parameter passed to the content and view factories. With no parameter
            /// type it returns null, even if a value was set. A set value is returned as is. For a
            /// value type with no value it returns the type's default, for example 0 for int. For a
            /// reference type with no value it returns null.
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

                // Create default value if nothing is set.
                if (_parameterType.IsValueType)
                {
                    return Activator.CreateInstance(_parameterType);
                }

                return null;
            }

            #endregion
        }

        #endregion
    }
}
