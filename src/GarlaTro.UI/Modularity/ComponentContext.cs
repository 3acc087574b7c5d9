using System;
using System.ComponentModel;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.RegionAdapters;


namespace GarlaTro.UI.Modularity
{
	/// <summary>
	/// Represents a collection of common parameters for creating/finding <see cref="IUiComponent"/>s for a [Sub]Region.
	/// </summary>
	[ImmutableObject( true )]
	public sealed class ComponentContext
	{
		/// <summary>
		/// Every field is readonly and the only way to vary a context is the Create overloads,
		/// which return a new instance; this keeps the ImmutableObject attribute truthful.
		/// </summary>
		private readonly IExceptionHandlingStrategy	_handlingStrategy;
		private readonly IUiComponent 				_region;
		private readonly ComponentMetadata  		_metadata;
		private readonly IUiRepository				_repository;
		private readonly IUiConstructor				_constructor;
		private readonly IUiRegionAdapter			_regionAdapter;
		private readonly IPrerequisiteRepository	_prerequisiteRepository;
		private readonly IStateHandler				_stateHandler;
		private readonly TaskFactory				_taskFactory;
		private readonly TaskFactory				_uiTaskFactory;
		private readonly IUiComponent				_existingComponent;
		private readonly UiComponentLayout			_componentLayout;
		private readonly long						_position;
		private readonly UiKey						_correlationId;
		private readonly StateData					_innerState;


		/// <summary>
		/// Initializes a new instance of the <see cref="ComponentContext"/> class.
		/// </summary>
		/// <param name="exceptionHandlingStrategy"></param>
		/// <param name="region">Container of this new <see cref="IUiComponent"/></param>
		/// <param name="metadata"><see cref="ComponentMetadata"/> about this <see cref="IUiComponent"/></param>
		/// <param name="repository"><see cref="IUiRepository"/> containing the view factories</param>
		/// <param name="constructor"><see cref="IUiConstructor"/> object.</param>
		/// <param name="taskFactory"><see cref="TaskFactory"/> object.</param>
		/// <param name="regionAdapter"><see cref="IUiRegionAdapter"/> object.</param>
		/// <param name="componentLayout"><see cref="UiComponentLayout"/> that described the layout of the component.</param>
		/// <param name="prerequisiteRepository"><see cref="IPrerequisiteRepository"/> object.</param>
		/// <param name="stateHandler"><see cref="IStateHandler"/> object to manage state of this composite layout</param>
		/// <param name="position">Position of the view inside the layout.</param>
		/// <param name="uiTaskFactory">instance of <see cref="TaskFactory"/> for interacting with the UI.</param>
		/// <param name="existingComponent"> Existing component that was created for the restored UiComponentLayout.</param>
		public ComponentContext( IExceptionHandlingStrategy exceptionHandlingStrategy, IUiComponent region, ComponentMetadata metadata, IUiRepository repository,
									IUiConstructor constructor, IUiRegionAdapter regionAdapter, IPrerequisiteRepository prerequisiteRepository, 
									IStateHandler stateHandler, TaskFactory taskFactory, TaskFactory uiTaskFactory, long position, 
									IUiComponent existingComponent, UiComponentLayout componentLayout)
			: this( exceptionHandlingStrategy, region, metadata, repository, constructor, regionAdapter, prerequisiteRepository, 
					stateHandler, taskFactory, uiTaskFactory, position, UiKey.Create(), existingComponent, componentLayout, null )
		{}

		/// <summary>
		/// Use this overload to carry a correlation id forward, for example one read back from a
		/// saved layout, instead of minting a fresh one with UiKey.Create.
		/// </summary>
		public ComponentContext( IExceptionHandlingStrategy exceptionHandlingStrategy, IUiComponent region, ComponentMetadata metadata, IUiRepository repository,
									IUiConstructor constructor, IUiRegionAdapter regionAdapter, IPrerequisiteRepository prerequisiteRepository, 
									IStateHandler stateHandler, TaskFactory taskFactory, TaskFactory uiTaskFactory, long position, UiKey correlationId, 
									IUiComponent existingComponent, UiComponentLayout componentLayout)
			: this( exceptionHandlingStrategy, region, metadata, repository, constructor, regionAdapter, prerequisiteRepository, 
					stateHandler, taskFactory, uiTaskFactory, position, correlationId, existingComponent, componentLayout, null )
		{}

		public ComponentContext( IExceptionHandlingStrategy exceptionHandlingStrategy, IUiComponent region, ComponentMetadata metadata, IUiRepository repository,
									IUiConstructor constructor, IUiRegionAdapter regionAdapter, IPrerequisiteRepository prerequisiteRepository, 
									IStateHandler stateHandler, TaskFactory taskFactory, TaskFactory uiTaskFactory, long position, UiKey correlationId, 
									IUiComponent existingComponent, UiComponentLayout componentLayout, StateData innerState)
		{
			// stateHandler, existingComponent, componentLayout and innerState are not guarded;
			// null componentLayout means the component is not being restored.
			Guard.ArgumentIsNotNull( exceptionHandlingStrategy, nameof( exceptionHandlingStrategy ) );
			Guard.ArgumentIsNotNull( region, nameof( region ) );
			Guard.ArgumentIsNotNull( metadata, nameof( metadata ) );
			Guard.ArgumentIsNotNull( repository, nameof( repository ) );
			Guard.ArgumentIsNotNull( regionAdapter, nameof( regionAdapter ) );
			Guard.ArgumentIsNotNull( constructor, nameof( constructor ) );
			Guard.ArgumentIsNotNull( prerequisiteRepository, nameof( prerequisiteRepository ) );
			Guard.ArgumentIsNotNull( taskFactory, nameof( taskFactory ) );
			Guard.ArgumentIsNotNull( uiTaskFactory, nameof( uiTaskFactory ) );

			_handlingStrategy = exceptionHandlingStrategy;
			_region = region;
			_metadata = metadata;
			_repository = repository;
			_constructor = constructor;
			_regionAdapter = regionAdapter;
			_prerequisiteRepository = prerequisiteRepository;
			// StateHandler may therefore be null and callers must check it before use.
			_stateHandler = stateHandler;
			_taskFactory = taskFactory;
			_uiTaskFactory = uiTaskFactory;
			_position = position;
			_correlationId = correlationId;
			_existingComponent = existingComponent;
			_componentLayout = componentLayout;
			_innerState = innerState;
		}

		/// <summary>
		/// Gets a value that determines how the framework should handle an exception raised within framework code.
		/// </summary>
		/// <value>The handling strategy.</value>
		public IExceptionHandlingStrategy ExceptionStrategy
		{
			get { return _handlingStrategy; }
		}

		/// <summary>
		/// Gets the <see cref="IUiComponent"/> for this [Sub]Rregion.
		/// </summary>
		public IUiComponent Region
		{
			get { return _region; }
		}

		/// <summary>
		/// Gets the key for this context's [Sub]Region.
		/// </summary>
		/// <value>The key.</value>
		public UiKey RegionKey
		{
			// Reads through to the region on each call, so it follows any later change of the
			// region's key rather than a snapshot.
			get { return _region.ComponentKey; }
		}

		/// <summary>
		/// Gets the family and instance key for the <see cref="IUiComponent"/> represented by this context.
		/// </summary>
		/// <value>The id.</value>
		public UiKey ComponentKey
		{
			get { return _metadata.ComponentKey; }
		}

		/// <summary>
		/// Gets the <see cref="IUiComponent"/> family key.
		/// </summary>
		/// <value>The key.</value>
		public UiKey FactoryKey
		{
			get { return _metadata.FactoryKey; }
		}

		/// <summary>
		/// Gets the <see cref="ComponentMetadata"/> for this context's view.
		/// </summary>
		/// <value>The metadata.</value>
		public ComponentMetadata Metadata
		{
			get { return _metadata; }
		}

		/// <summary>
		/// Gets the <see cref="IUiRepository"/> to find the associated <see cref="IUiComponentController"/> for this context. 
		/// </summary>
		/// <value>The repository.</value>
		public IUiRepository Repository
		{
			get { return _repository; }
		}

		/// <summary>
		/// Gets the <see cref="IUiRegionAdapter"/> to find the adapter for the associated [Sub]Region.
		/// </summary>
		/// <value>The adapter.</value>
		public IUiRegionAdapter RegionAdapter
		{
			get { return _regionAdapter; }
		}

		/// <summary>
		/// Gets the position of the child component inside the [Sub]Region.
		/// </summary>
		/// <value>The position.</value>
		public Int64 Position
		{
			get { return _position; }
		}

		/// <summary>
		/// Gets the <see cref="IUiConstructor"/> to resolve objects. 
		/// </summary>
		/// <value>The <see cref="IUiConstructor"/>.</value>
		public IUiConstructor Constructor
		{
			get { return _constructor; }
		}

		/// <summary>
		/// Gets the tree for rebuilding a composite layout.
		/// </summary>
		/// <value>The tree.</value>
		public StateData ComponentContainerState
		{
			// Null when the context was not built from a saved layout.
			get { return _componentLayout == null ? null : _componentLayout.ComponentContainerState; }
		}

		/// <summary>
		/// Gets the state for rebuilding a composite layout.
		/// </summary>
		/// <value>The state.</value>
		public StateData PayloadState
		{
			// An explicit inner state wins over the layout's payload, so a context made with
			// innerState ignores componentLayout.PayloadState even when both are set.
			get { return _innerState ?? (_componentLayout == null ? null : _componentLayout.PayloadState); }
		}

		/// <summary>
		/// Gets a value indicating whether this component has been loaded from a layout.
		/// </summary>
		/// <value><c>true</c> if this instance is restored from layout; otherwise, <c>false</c>.</value>
		public bool IsRestoredFromLayout
		{
			// Keyed only on the presence of a layout; an existing component alone does not count
			// as restored.
			get { return _componentLayout != null; }
		}

		/// <summary>
		/// Gets the repository of locally managed prerequisites.
		/// </summary>
		/// <value>The prerequisite repository.</value>
		public IPrerequisiteRepository PrerequisiteRepository
		{
			get { return _prerequisiteRepository; }
		}

		/// <summary>
		/// Gets the task factory for executing immediate operations, typcially within the context of the command pipeline.
		/// </summary>
		/// <value>The task factory.</value>
		public TaskFactory TaskFactory
		{
			get { return _taskFactory; }
		}

		/// <summary>
		/// Gets the task factory for executing operations within the context of the UI thread.
		/// </summary>
		/// <value>The task factory.</value>
		public TaskFactory UiTaskFactory
		{
			get { return _uiTaskFactory; }
		}

		/// <summary>
		/// Gets the existing component for this context.
		/// </summary>
		/// <value>The existing component.</value>
		public IUiComponent ExistingComponent
		{
			get { return _existingComponent; }
		}

		/// <summary>
		/// Gets the state handler.
		/// </summary>
		/// <value>The state handler.</value>
		public IStateHandler StateHandler
		{
			get { return _stateHandler; }
		}

		/// <summary>
		/// Gets the correlation id for this context.
		/// </summary>
		/// <value>The correlation id.</value>
		/// <remarks>Correlation ids output from the processor are unique, however, they are typically serialized and reused at a later point in time.</remarks>
		public UiKey CorrelationId
		{
			get { return _correlationId; }
		}


		/// <summary>
		/// Gets the component key or creates a new one if it is empty.
		/// </summary>
		/// <returns></returns>
		public UiKey GetOrCreateComponentKey()
		{
			// An empty key yields a new UiKey on every call, so callers needing a stable key must
			// store the result.
			return !ComponentKey.IsEmpty ? ComponentKey : UiKey.Create();
		}


		/// <summary>
		/// Copies every value including correlation id and inner state, replacing only the existing
		/// component.
		/// </summary>
		public ComponentContext Create( IUiComponent existingComponent )
		{
			return new ComponentContext( _handlingStrategy, _region, _metadata, _repository, _constructor, _regionAdapter, _prerequisiteRepository, 
											_stateHandler, _taskFactory, _uiTaskFactory, _position, _correlationId, 
											existingComponent, _componentLayout, _innerState );
		}

		/// <summary>
		/// Only the metadata is replaced, via a clone carrying the new component key; the original
		/// metadata is left untouched.
		/// </summary>
		public ComponentContext Create( UiKey componentKey )
		{
			return new ComponentContext( _handlingStrategy, _region, _metadata.Clone( componentKey ), _repository, _constructor, _regionAdapter, _prerequisiteRepository, 
											_stateHandler, _taskFactory, _uiTaskFactory, _position, _correlationId, 
											_existingComponent, _componentLayout, _innerState );
		}
	}
}
