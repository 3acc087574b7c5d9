/*
 * Gathers the parts, metadata, state and instance context of one UI component through its setters,
 * then in Build turns them into a ComponentContext and runs a chain of post-create steps against
 * the component. Setters only store values that Build reads, so they take effect only when called
 * before Build. Build first lets a nested visitor copy order, title and selection from the
 * metadata onto the matching parts. It then runs the permission step and, on success, the content
 * and observable-permission steps as a parallel group. Optional parts left unset become empty
 * steps.
 */
using BrariVan.Common;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentFactories;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.RegionAdapters;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    internal sealed class UiComponentPartBuilder
        : IUiComponentPartBuilder
    {
        /// <summary>
        /// Used as the first state argument of every layout created in GetLayout, paired with the
        /// state given to SetState.
        /// </summary>
        private static readonly StateData EmptyState = new StateData(new StateKey(), new JObject());

        private readonly IUiRepository _uiRepository;
        private readonly IUiConstructor _constructor;
        private readonly IPrerequisiteRepository _repository;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly IUiRegionAdapter _regionAdapter;
        private readonly IStateHandler _stateHandler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Optional parts; each stays null unless its setter is called, and null makes the
        /// corresponding step empty or skips the metadata value for that part.
        /// </summary>
        private IPermissionComponentPart _permissionPart;
        private IObservablePermissionComponentPart _observablePermissionPart;
        private IContentComponentPart _contentPart;
        private ITitleComponentPart _titlePart;
        private ISelectionComponentPart _selectionPart;
        private IOrderComponentPart _orderPart;

        private IUiComponent _controller;
        /// <summary>
        /// Wrapping the parameter lets GetMetadata tell an explicit null parameter apart from no
        /// parameter, because HasValue follows the call to SetParameter rather than the value
        /// passed.
        /// </summary>
        private Container<object> _parameter;

        private ComponentMetadata _componentMetadata;
        private ComponentPartMetadata _partMetadata;
        private StateData _state;
        private IInstanceContextScope _context;
        private IContentStateHandlerPart _stateHandlerComponentPart;

        /// <summary>
        /// The attributed TaskFactory is the fallback UI factory, which GetUiTaskFactory uses only
        /// when the controller has no task factory part of its own. The unattributed one becomes
        /// the general task factory of the context.
        /// </summary>
        public UiComponentPartBuilder(IUiRepository uiRepository, IUiConstructor constructor, IPrerequisiteRepository repository, IExceptionHandlingStrategy exceptionHandlingStrategy, IUiRegionAdapter regionAdapter, IStateHandler stateHandler, [Prerequisite(UiPrerequisites.UiBuidling)] TaskFactory uiTaskFactory /* the default key WellKnownUiPrerequisites.UiTaskFactory takes */, TaskFactory taskFactory)
        {
            _uiRepository = uiRepository;
            _constructor = constructor;
            _repository = repository;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _regionAdapter = regionAdapter;
            _stateHandler = stateHandler;
            _uiTaskFactory = uiTaskFactory;
            _taskFactory = taskFactory;
        }

        public void SetPermission(IPermissionComponentPart permissionPart)
        {
            Guard.ArgumentIsNotNull(permissionPart, nameof(permissionPart));

            _permissionPart = permissionPart;
        }
        public void SetObservablePermission(IObservablePermissionComponentPart observablePermissionPart)
        {
            Guard.ArgumentIsNotNull(observablePermissionPart, nameof(observablePermissionPart));

            _observablePermissionPart = observablePermissionPart;
        }
        public void SetContent(IContentComponentPart contentPart)
        {
            Guard.ArgumentIsNotNull(contentPart, nameof(contentPart));

            _contentPart = contentPart;
        }
        public void SetStateHandler(IContentStateHandlerPart stateHandlerComponentPart)
        {
            Guard.ArgumentIsNotNull(stateHandlerComponentPart, nameof(stateHandlerComponentPart));

            _stateHandlerComponentPart = stateHandlerComponentPart;
        }
        public void SetTitle(ITitleComponentPart titlePart)
        {
            Guard.ArgumentIsNotNull(titlePart, nameof(titlePart));

            _titlePart = titlePart;
        }
        public void SetSelection(ISelectionComponentPart selectionPart)
        {
            Guard.ArgumentIsNotNull(selectionPart, nameof(selectionPart));

            _selectionPart = selectionPart;
        }
        public void SetOrder(IOrderComponentPart orderPart)
        {
            Guard.ArgumentIsNotNull(orderPart, nameof(orderPart));

            _orderPart = orderPart;
        }

        public void SetController(IController controller)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));

            // The cast throws InvalidCastException for a controller that is not an IUiComponent,
            // since later steps need its region and component keys.
            _controller = (IUiComponent)controller;
        }
        public void SetParameter(object parameter)
        {
            _parameter = new Container<object>(parameter);
        }
        public void SetMetadata(ComponentMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));

            _componentMetadata = metadata;
        }
        public void SetMetadata(ComponentPartMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));

            _partMetadata = metadata;
        }
        /// <summary>
        /// State and instance context accept null. A null state means no layout, and a null context
        /// means the shared prerequisite repository.
        /// </summary>
        public void SetState(StateData state)
        {
            _state = state;
        }
        public void SetInstanceContext(IInstanceContextScope context)
        {
            _context = context;
        }

        public Task Build()
        {
            // A controller and at least one metadata source are required. If both metadata kinds
            // are set, GetMetadata prefers the part metadata.
            Guard.IsNotNull(_controller);
            Guard.IsTrue(_componentMetadata is not null || _partMetadata is not null);

            // The reader must run before the context and steps are created, because it writes
            // order, title and selection into the parts those steps use.
            var metadata = GetMetadata();
            var metadataReader = new ComponentMetadataReader(this, metadata);
            metadataReader.Apply();

            var layout = GetLayout();
            var region = GetRegion();
            var uiTaskFactory = GetUiTaskFactory();
            var repository = GetPrerequisiteRepository();
            var context = new ComponentContext(_exceptionHandlingStrategy, region, metadata, _uiRepository, _constructor, _regionAdapter, repository, _stateHandler, _taskFactory, uiTaskFactory, 0, null, layout);

            // All steps share this one context and receive the controller as the component.
            return BuildSteps().ExecuteAsync(context, _controller);
        }

        private BaseComponentPartBuilder BuildSteps()
        {
            return 
                CreatePermissionStep()  // Avoid immediate processing of all remaining parts until permissions are checked.
                .WithSucceededStep(     // Avoids creating one or more components when no permission exists for this user.
                    new ParallelAggregatedComponentPartBuilder
                    (
                        CreateContentStep(),
                        CreateObservablePermissionStep()
                    )
                );
        }
        /// <summary>
        /// Content is built in two stages: the plain content builder runs first, and only after it
        /// succeeds does the template builder run on the UI scheduler. A state handler part, when
        /// set, is attached to the first stage only.
        /// </summary>
        private BaseComponentPartBuilder CreateContentStep()
        {
            if (_contentPart is null)
            {
                return CreateEmptyStep();
            }
            else
            {
                var builder = ContentComponentPartBuilder
                    .Create(_ => _contentPart);
                var fullBuilder = ContentTemplateComponentPartBuilder
                    .Create(_ => _contentPart)
                    .WithUiScheduler();                     // Content (view model) construction must occur on the UI thread.

                if (_stateHandlerComponentPart is not null)
                {
                    builder.WithStateHandlerPart(_ => _stateHandlerComponentPart);
                }

                return builder.WithSucceededStep(fullBuilder);
            }
        }
        private BaseComponentPartBuilder CreatePermissionStep()
        {
            if (_permissionPart is null)
            {
                // Even with no permission part, a permission step is still created, so the
                // succeeded-step chain in BuildSteps always has a first stage.
                return PermissionComponentPartBuilder.Create();
            }
            else
            {
                return PermissionComponentPartBuilder.Create(_ => _permissionPart);
            }
        }
        private BaseComponentPartBuilder CreateObservablePermissionStep()
        {
            if (_observablePermissionPart is null)
            {
                return CreateEmptyStep();
            }
            else
            {
                return ObservablePermissionComponentBuilderStep.Create<IUiComponent>(_ => _observablePermissionPart);
            }
        }
        private BaseComponentPartBuilder CreateEmptyStep()
        {
            // A parallel group of zero steps stands in for a missing optional part, so BuildSteps
            // can compose steps without null checks.
            return new ParallelAggregatedComponentPartBuilder(Array.Empty<IPostCreateComponentStep>());
        }

        private ComponentMetadata GetMetadata()
        {
            // Part metadata is rebuilt into full component metadata using the controller's region
            // and component keys and an empty UI key.
            var metadata = _partMetadata is not null
                ? new ComponentMetadata(_partMetadata.Items, _controller.RegionKey, _controller.ComponentKey, UiKey.Empty, _partMetadata.Context)
                : _componentMetadata;

            // The parameter is added as ParameterValueMetadata, which makes it visible to metadata
            // visitors such as the tooltip step.
            if (_parameter.HasValue)
            {
                metadata = metadata.CloneWithChild(new ParameterValueMetadata(_parameter.Value));
            }

            return metadata;
        }
        private UiComponentLayout GetLayout()
        {
            if (_state is null)
            {
                return null;
            }

            // The layout is keyed by the controller's region and component keys with an empty UI
            // key.
            return new UiComponentLayout(_controller.RegionKey, _controller.ComponentKey, UiKey.Empty, EmptyState, _state);
        }
        private IUiComponent GetRegion()
        {
            // The region is the controller registered under this component's region key.
            return _uiRepository.ResolveController<IUiComponent>(_controller.RegionKey);
        }
        private IPrerequisiteRepository GetPrerequisiteRepository()
        {
            if (_context is not null)
            {
                // With an instance context, prerequisites are resolved through a repository
                // created for that context instead of the shared one.
                return _repository.CreateContextRepository(_context);
            }

            return _repository;
        }
        private TaskFactory GetUiTaskFactory()
        {
            // A component that exposes its own ITaskFactoryComponentPart overrides the injected UI
            // task factory for everything built on it.
            if (!_controller.TryGetController<ITaskFactoryComponentPart>(out var taskFactoryPart))
            {
                return _uiTaskFactory;
            }

            return taskFactoryPart.TaskFactory;
        }

        private sealed class ComponentMetadataReader : BaseShallowMetadataVisitor
        {
            private readonly UiComponentPartBuilder _owner;
            private readonly ComponentMetadata _metadata;
            /// <summary>
            /// This tracks whether the metadata itself supplied an order, so the context fallback
            /// in Apply does not overwrite it.
            /// </summary>
            private bool _isOrderSet;

            public ComponentMetadataReader(UiComponentPartBuilder owner, ComponentMetadata metadata)
            {
                _owner = owner;
                _metadata = metadata;
            }

            public void Apply()
            {
                _metadata.Accept(this);

                // The fallback reads order from the metadata context only when an order part
                // exists and no OrderMetadata was visited. If the context has no order either,
                // GetValueOrDefault assigns the default of the order's type.
                if (_owner._orderPart is not null && !_isOrderSet)
                {
                    var reader = new OrderMetadataContextReader();
                    _metadata.Context.Accept(reader);
                    _owner._orderPart.Order = reader.Order.GetValueOrDefault();
                }
            }

            /// <summary>
            /// Order, title and selection metadata are ignored when the matching part was never
            /// set.
            /// </summary>
            public override void Visit(OrderMetadata metadata)
            {
                if (_owner._orderPart is not null)
                {
                    _owner._orderPart.Order = metadata.Order;
                    _isOrderSet = true;
                }
            }
            public override void Visit(TitleMetadata metadata)
            {
                if (_owner._titlePart is not null)
                {
                    _owner._titlePart.Title = metadata.Title;
                }
            }
            public override void Visit(SelectionMetadata metadata)
            {
                if (_owner._selectionPart is not null)
                {
                    // Only a selected flag triggers Select. An unselected flag leaves the part
                    // unchanged, so nothing here ever deselects it.
                    if (metadata.IsSelected)
                    {
                        _owner._selectionPart.Select();
                    }
                }
            }
        }
    }
}
