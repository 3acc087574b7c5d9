/*
 * Loads metadata for a set of application descriptors in rounds driven by a single chain of
 * Process calls. Each round takes the pending tasks and components held by a MetadataLoaderContext
 * and ends the whole load if any task has faulted. It then starts every component whose permission
 * prerequisites can be completed, puts the rest back, and schedules the next round for when any
 * outstanding task finishes. Metadata read by components is visited by the context: extension
 * metadata becomes new components once nothing else is pending, and prerequisite provider metadata
 * feeds the per-prerequisite completion records shared through _completions. The load finishes
 * when every task has finished and no components remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Metadata;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core.MetadataLoaders
{
	internal sealed class MetadataLoader : IMetadataLoader
	{
		private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
		private static readonly IMetadataLoaderComponent[] EmptyComponents = new IMetadataLoaderComponent[0];
		private readonly IMetadataReader _reader;
		private readonly TaskFactory _taskFactory;
		private readonly IPrerequisiteRepositoryController _repository;
		private readonly IFactory<IApplicationDescriptor, IMetadataLoaderComponent> _applicationLoaderComponentFactory;
		private readonly IFactory<ExtensionMetadata, IMetadataLoaderComponent> _extensionLoaderComponentFactory;
		/// <summary>
		/// One completion record per provider key (see GetPrerequisiteCompletion), shared by every
		/// load run through this instance and guarded by locking the dictionary itself.
		/// </summary>
		private readonly Dictionary<BasePrerequisite, MetadataLoaderPrerequisiteCompletion> _completions;

		/// <summary>
		/// Uses one MetadataLoaderComponentFactory, built on the same scheduler, for both
		/// application and extension components by way of the private constructor.
		/// </summary>
		public MetadataLoader(IPrerequisiteRepositoryController repository, IMetadataReader reader, TaskScheduler scheduler)
			: this(repository, reader, scheduler, new MetadataLoaderComponentFactory(scheduler))
		{
		}

		public MetadataLoader(
			IPrerequisiteRepositoryController repository, 
			IMetadataReader reader, 
			TaskScheduler scheduler, 
			IFactory<IApplicationDescriptor, IMetadataLoaderComponent> applicationLoaderComponentFactory, 
			IFactory<ExtensionMetadata, IMetadataLoaderComponent> extensionLoaderComponentFactory)
		{
			Guard.ArgumentIsNotNull(repository, "repository");
			Guard.ArgumentIsNotNull(reader, "reader");
			Guard.ArgumentIsNotNull(scheduler, "scheduler");
			Guard.ArgumentIsNotNull(applicationLoaderComponentFactory, "applicationLoaderComponentFactory");
			Guard.ArgumentIsNotNull(extensionLoaderComponentFactory, "extensionLoaderComponentFactory");

			_reader = reader;
			_repository = repository;
			_applicationLoaderComponentFactory = applicationLoaderComponentFactory;
			_extensionLoaderComponentFactory = extensionLoaderComponentFactory;
			// The loader's own rounds and continuations are started through this factory, so they
			// run on the supplied scheduler.
			_taskFactory = new TaskFactory(scheduler);
			_completions = new Dictionary<BasePrerequisite, MetadataLoaderPrerequisiteCompletion>();
		}

		private MetadataLoader(IPrerequisiteRepositoryController repository, IMetadataReader reader, TaskScheduler scheduler, MetadataLoaderComponentFactory loaderComponentFactory)
			: this(repository, reader, scheduler, loaderComponentFactory, loaderComponentFactory)
		{
		}

		/// <summary>
		/// Returns a task that completes once all application components, and any extension
		/// components found in their metadata, have been dealt with. It faults with the first error
		/// seen by a round.
		/// </summary>
		public Task LoadMetadataAsync(IEnumerable<IApplicationDescriptor> applicationDescriptors)
		{
			MetadataLoaderContext context = new MetadataLoaderContext(this);
			// Set by the first descriptor, so the first round keeps waiting instead of completing
			// at once while descriptors are still being enumerated. When there are no descriptors
			// it is set once the enumeration ends.
			TaskCompletionSource<int> firstComponentCompletion = new TaskCompletionSource<int>();

			// Descriptors are enumerated on the scheduler, not on the caller's thread, and each
			// component becomes visible to rounds as soon as it is pushed.
			Task applicationLoaderComponentProcessingTask = _taskFactory.StartNew(
				() =>
					{
						foreach (IApplicationDescriptor applicationDescriptor in applicationDescriptors)
						{
							IMetadataLoaderComponent applicationLoaderComponent = _applicationLoaderComponentFactory.Create(applicationDescriptor);
							context.PushComponent(applicationLoaderComponent);
							firstComponentCompletion.TrySetResult(0);
						}

						// Covers an empty descriptor sequence; TrySetResult makes the repeated
						// calls harmless.
						firstComponentCompletion.TrySetResult(0);
					});	

			context.PushTask(applicationLoaderComponentProcessingTask);
			// Both tasks are queued before the first round starts, and while either is unfinished
			// no round forces completion.
			context.PushTask(firstComponentCompletion.Task);

			_taskFactory.StartNew(
				(() => Process(context)));			

			return context.GetCompletionAsync();
		}

		/// <summary>
		/// Collects the distinct prerequisites named by all components' permissions; used only to
		/// build the error message.
		/// </summary>
		private static IEnumerable<BasePrerequisite> GetDependencies(IEnumerable<IMetadataLoaderComponent> components)
		{
			UniquePrerequisiteVisitor prerequisiteVisitor = new UniquePrerequisiteVisitor();

			foreach (IMetadataLoaderComponent component in components)
			{
				component.GetPermission().Accept(prerequisiteVisitor);
			}

			return prerequisiteVisitor.Prerequisites;
		}

		/// <summary>
		/// One round of the loop. Only one round runs at a time, because LoadMetadataAsync starts
		/// the first and each round schedules at most one successor through ContinueWhenAny.
		/// </summary>
		private void Process(MetadataLoaderContext context)
		{						
			ICollection<Task> processingTasks = context.PopTasks();
			ICollection<Task> uncompletedProcessingTasks = new List<Task>(processingTasks.Count);

			// Check if context error occured
			foreach (Task processingTask in processingTasks)
			{
				// A faulted task ends the whole load: its exceptions become the completion's
				// exceptions and no further round is scheduled. A canceled task has no Exception
				// and counts as finished.
				if (processingTask.Exception != null)
				{
					context.SetError(processingTask.Exception);
					return;
				}

				if (!processingTask.IsCompleted)
				{
					uncompletedProcessingTasks.Add(processingTask);
				}
			}

			// Force complete if not tasks uncompleted
			bool force = uncompletedProcessingTasks.Count == 0;			
			// With force set and no pending components, this returns components for the extension
			// metadata collected so far.
			ICollection<IMetadataLoaderComponent> components = context.PopComponents(force);	

			// Nothing is running and nothing is left to start, so the load is done.
			if (force && components.Count == 0)
			{
				context.SetCompleted();
				return;
			}
			
			ICollection<IMetadataLoaderComponent> completedComponents;
			ICollection<IMetadataLoaderComponent> uncompletedComponents;

			// Fails only in a forced round where not one component could have its prerequisites
			// completed, since nothing would be left to wait on.
			if (!TryCompleteComponentDependencies(components, force, out completedComponents, out uncompletedComponents))
			{
				IEnumerable<BasePrerequisite> dependencies = GetDependencies(components);
				String errorMessage = String.Format("Following permission context prerequisites cannot be evaluated on startup: {0}", String.Join(" ", dependencies));
				context.SetError(new MetadataValidationException(errorMessage));
				return;
			}
						
			foreach (IMetadataLoaderComponent completedComponent in completedComponents)
			{
				Task componentTask = ProcessComponentAsync(context, completedComponent);				
				uncompletedProcessingTasks.Add(componentTask);				
			}			

			// Unstarted components go back to the context, so the next round retries them after
			// more metadata has been read.
			context.PushTasks(uncompletedProcessingTasks);
			context.PushComponents(uncompletedComponents);

			// The array is never empty here: without force at least one task was still running,
			// and with force at least one component was started. Example: with two running tasks
			// and one newly started component, the next round begins as soon as any of the three
			// finishes.
			_taskFactory.ContinueWhenAny(
				uncompletedProcessingTasks.ToArray(),
				_ => Process(context));						
		}

		/// <summary>
		/// Starts a component, first checking its permission unless it has none, and logs the
		/// outcome. The returned task is the processing task itself, not the logging continuation,
		/// so its fault reaches the next round and fails the load.
		/// </summary>
		private Task ProcessComponentAsync(MetadataLoaderContext context, IMetadataLoaderComponent component)
		{			
			Logger.InfoFormat("{0} was started loading.", component);

			BasePrerequisiteExpression permission = component.GetPermission();
			Task task;

			// Reference comparison with the shared always-true expression.
			if (permission == TruePrerequisite.Value)
			{
				Logger.InfoFormat("{0} has no permissions. Loading.", component);
				task = component.ProcessAsync(context);
			}
			else
			{
				Logger.InfoFormat("{0} has permission specified. Resolving.", component);
				task = _repository
					.GetIsPermittedAsync(permission)
					.ContinueWith(
						permissionTask =>
							{
								if (!permissionTask.Result)
								{
									Logger.InfoFormat("{0} was not loaded because [{1}] is not permitted.", component, permission);
									// A denied component is skipped by returning
									// ThreadingExtensions.FalseTask instead of processing it; this
									// is not treated as an error.
									return ThreadingExtensions.FalseTask;
								}

								Logger.InfoFormat("{0} is permitted. Loading.", component);

								return component.ProcessAsync(context);
							},
							_taskFactory)
					.Unwrap(_taskFactory.Scheduler);
			}
			
			task.ContinueWith(
				taskResult =>
					{
						if (taskResult.Exception != null)
						{
							Logger.InfoFormat("{0} was not loaded because: {1}.", component, taskResult.Exception);
						}
						else
						{							
							Logger.InfoFormat("{0} was loaded.", component);
						}
					},
					_taskFactory.Scheduler);

			return task;
		}

		/// <summary>
		/// Splits components into those whose permission prerequisites are now complete and those
		/// still waiting. In a normal round it returns true even if nothing is ready. In a forced
		/// round where nothing is ready with Default options, every component is tried again with
		/// Multiple prerequisites allowed; it fails only if still none is ready. Completion is
		/// lasting, so records completed during a component's failed check stay completed.
		/// </summary>
		private bool TryCompleteComponentDependencies(ICollection<IMetadataLoaderComponent> components, Boolean forceComplete, out ICollection<IMetadataLoaderComponent> completedComponents, out ICollection<IMetadataLoaderComponent> uncompletedComponents)
		{
			// Shares the static empty array; callers only read it or copy its items into other
			// lists.
			if (components.Count == 0)
			{
				completedComponents = EmptyComponents;
				uncompletedComponents = EmptyComponents;
				return true;
			}

			completedComponents = new List<IMetadataLoaderComponent>();
			uncompletedComponents = new List<IMetadataLoaderComponent>();
			
			foreach (IMetadataLoaderComponent component in components)
			{
				if (CompleteExpressionDependencies(component.GetPermission(), MetadataLoaderPrerequisiteCompletionOptions.Default))
				{
					completedComponents.Add(component);					
				}
				else
				{
					uncompletedComponents.Add(component);
				}
			}

			if (!forceComplete)
			{
				return true;
			}
			
			if (completedComponents.Count == 0)
			{
				// Cleared because the second pass re-checks every component.
				uncompletedComponents.Clear();

				foreach (IMetadataLoaderComponent component in components)
				{
					if (CompleteExpressionDependencies(component.GetPermission(), MetadataLoaderPrerequisiteCompletionOptions.CompleteMultiplePrerequisites))
					{
						completedComponents.Add(component);
					}
					else
					{
						uncompletedComponents.Add(component);
					}
				}
			}

			return completedComponents.Count != 0;
		}
		

		/// <summary>
		/// True when every distinct prerequisite in the expression can be completed; stops at the
		/// first one that cannot.
		/// </summary>
		private bool CompleteExpressionDependencies(BasePrerequisiteExpression expression, MetadataLoaderPrerequisiteCompletionOptions options)
		{
			if (expression == TruePrerequisite.Value)
			{
				return true;
			}

			UniquePrerequisiteVisitor prerequisiteVisitor = new UniquePrerequisiteVisitor();
			expression.Accept(prerequisiteVisitor);

			foreach (BasePrerequisite prerequisite in prerequisiteVisitor.Prerequisites)
			{
				MetadataLoaderPrerequisiteCompletion prerequisiteCompletion = GetPrerequisiteCompletion(prerequisite);

				if (!prerequisiteCompletion.CompleteProcessing(options))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the single record for the prerequisite's provider key and creates it on first
		/// use, so prerequisites that share a key also share completion state.
		/// </summary>
		private MetadataLoaderPrerequisiteCompletion GetPrerequisiteCompletion(BasePrerequisite prerequisite)
		{
			BasePrerequisite prerequisiteKey = prerequisite.ToProviderKey();

			lock (_completions)
			{
				MetadataLoaderPrerequisiteCompletion result;

				if (_completions.TryGetValue(prerequisiteKey, out result))
				{
					return result;
				}

				result = new MetadataLoaderPrerequisiteCompletion(this, prerequisiteKey);
				_completions.Add(prerequisiteKey, result);
				return result;
			}
		}

		/// <summary>
		/// Default completes a prerequisite only once its provider metadata has been read or the
		/// repository reports its provider completed. CompleteMultiplePrerequisites also completes
		/// prerequisites marked Multiple.
		/// </summary>
		private enum MetadataLoaderPrerequisiteCompletionOptions
		{			
			Default,
			CompleteMultiplePrerequisites
		}

		/// <summary>
		/// Per-call state for LoadMetadataAsync: queues of pending components and tasks, extension
		/// metadata waiting to be converted, and the completion source. It also acts as the visitor
		/// that applies read metadata. Each list is locked on its own instance, since tasks on
		/// other threads push while a round pops.
		/// </summary>
		private sealed class MetadataLoaderContext : BaseMetadataVisitor, IMetadataLoaderContext
		{
			private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
			private readonly MetadataLoader _owner;
			private readonly List<IMetadataLoaderComponent> _components;
			private readonly List<ExtensionMetadata> _extensionMetadata;
			private readonly List<Task> _processingTasks;
			private readonly TaskCompletionSource<int> _completionSource;
			/// <summary>
			/// Batch opened for the whole load and disposed when the load completes or fails.
			/// </summary>
			private readonly IDisposable _metadataBatch;

			public MetadataLoaderContext(MetadataLoader owner)
			{				
				_owner = owner;
				_processingTasks = new List<Task>();
				_extensionMetadata = new List<ExtensionMetadata>();
				_completionSource = new TaskCompletionSource<int>();				
				_components = new List<IMetadataLoaderComponent>();
				_metadataBatch = _owner._reader.StartMetadataBatch();							
			}

			/// <summary>
			/// Each Create call starts a new batch on the reader.
			/// </summary>
			public IFactory<IDisposable> MetadataBatchFactory
			{
				get { return new DelegateFactory<IDisposable>(_owner._reader.StartMetadataBatch); }
			}

			/// <summary>
			/// Takes all pending components. Extension metadata becomes components only when forced
			/// and no other components were pending, so extensions start after everything queued
			/// before them. Example: a forced round with no pending components and three collected
			/// extension entries returns three extension components and clears the list.
			/// </summary>
			public ICollection<IMetadataLoaderComponent> PopComponents(bool force)
			{
				IMetadataLoaderComponent[] components;

				lock (_components)
				{
					components = _components.ToArray();
					_components.Clear();
				}

				if (components.Length == 0 && force)
				{
					lock (_extensionMetadata)
					{
						components = _extensionMetadata.Select(_owner._extensionLoaderComponentFactory.Create).ToArray();
						_extensionMetadata.Clear();
					}
					
				}
				
				return components;
			}

			public Task GetCompletionAsync()
			{
				return _completionSource.Task;
			}

			public void SetCompleted()
			{
				_metadataBatch.Dispose();
				_completionSource.TrySetResult(0);
			}

			public void SetError(Exception exception)
			{
				_metadataBatch.Dispose();
				_completionSource.TrySetException(exception);
			}

			/// <summary>
			/// Passes the inner exceptions so that they are not nested inside a second
			/// AggregateException on the completion task.
			/// </summary>
			public void SetError(AggregateException exception)
			{
				_metadataBatch.Dispose();
				_completionSource.TrySetException(exception.InnerExceptions);
			}

			public void PushComponent(IMetadataLoaderComponent component)
			{
				lock (_components)
				{
					_components.Add(component);
				}
			}

			public void PushComponents(IEnumerable<IMetadataLoaderComponent> components)
			{
				lock (_components)
				{
					_components.AddRange(components);
				}
			}

			public ICollection<Task> PopTasks()
			{
				lock (_processingTasks)
				{
					Task[] result = _processingTasks.ToArray();
					_processingTasks.Clear();
					return result;
				}
			}

			public void PushTask(Task processingTask)
			{
				lock (_processingTasks)
				{
					_processingTasks.Add(processingTask);
				}
			}

			public void PushTasks(IEnumerable<Task> processingTasks)
			{
				lock (_processingTasks)
				{
					_processingTasks.AddRange(processingTasks);
				}
			}
			
			/// <summary>
			/// Reads each provider the source emits; an error from the source stops the reader.
			/// </summary>
			public void BindMetadataSource(IObservable<IMetadataProvider> metadataSource)
			{
				IMetadataReader reader = _owner._reader;
				metadataSource.Subscribe(
					provider => reader.ReadMetadataProvider(provider),
					exception => _owner._reader.Stop());
			}

			/// <summary>
			/// Reads the provider, then applies each returned metadata item to this context on the
			/// loader's scheduler. If the read faults, t.Result throws, so the returned task faults
			/// and the next round fails the load.
			/// </summary>
			public Task ReadMetadataProvider(IMetadataProvider metadataProvider, IMetadataLoaderComponent source)
			{					
				return _owner._reader.ReadMetadataProvider(metadataProvider)
					.ContinueWith(
						t =>
						{
							Logger.InfoFormat("Completed processing metdata for {0}", source);
							ReadMetadata(t.Result);
						},
						_owner._taskFactory.Scheduler);
			}

			public Task<T> GetValueAsync<T>(Prerequisite<T> prerequisite)
			{				
				return _owner._repository.GetValueAsync(prerequisite);
			}

			public override bool VisitEnter(BasePrerequisite metadata)
			{
				return false;
			}

			public override bool VisitEnter(PrerequisiteMetadata metadata)
			{
				return false;
			}

			/// <summary>
			/// Extension metadata is held until a forced round turns it into components.
			/// </summary>
			public override bool VisitEnter(ExtensionMetadata metadata)
			{
				lock (_extensionMetadata)
				{
					_extensionMetadata.Add(metadata);
				}

				return false;
			}

			/// <summary>
			/// Each prerequisite this provider offers gets the provider's required prerequisites as
			/// dependencies and is marked as having its metadata read, so it can complete once
			/// those dependencies complete.
			/// </summary>
			public override bool VisitEnter(PrerequisiteProviderMetadata metadata)
			{
				UniquePrerequisiteVisitor dependencyVisitor = new UniquePrerequisiteVisitor();
				metadata.RequiredPrerequisiteMetadata.Accept(dependencyVisitor);

				foreach (BasePrerequisite prerequisite in metadata.Prerequisites)
				{
					MetadataLoaderPrerequisiteCompletion completion = _owner.GetPrerequisiteCompletion(prerequisite);
					
					completion.AddDependencies(dependencyVisitor.Prerequisites);
					completion.CompleteMetadata();
				}

				return false;
			}

			private void ReadMetadata(IEnumerable<BaseMetadata> metadataCollection)
			{
				foreach (BaseMetadata metadata in metadataCollection)
				{
					metadata.Accept(this);
				}
			}			
		}

		/// <summary>
		/// Tracks whether the prerequisite for one provider key is ready. None moves to
		/// MetadataCompleted when provider metadata is read, while Multiple prerequisites start at
		/// MultiplePrerequisite and skip that step. Completed follows once all dependencies
		/// complete, which also notifies the repository. Methods lock the instance and may lock
		/// dependency records while holding that lock.
		/// </summary>
		private sealed class MetadataLoaderPrerequisiteCompletion
		{
			private readonly MetadataLoader _owner;
			private readonly BasePrerequisite _prerequisite;			
			/// <summary>
			/// Null until the first non-empty dependency list is added.
			/// </summary>
			private List<BasePrerequisite> _dependencies;
			private Status _status;

			public MetadataLoaderPrerequisiteCompletion(MetadataLoader owner, BasePrerequisite prerequisite)
			{
				_owner = owner;
				_prerequisite = prerequisite;
				_status = (_prerequisite.Options & PrerequisiteOptions.Multiple) == 0 ? Status.None : Status.MultiplePrerequisite;
			}

			private enum Status
			{
				None,
				MetadataCompleted,
				MultiplePrerequisite,
				Completed
			}

			private IPrerequisiteRepositoryController Repository
			{
				get { return _owner._repository; }
			}

			public void CompleteMetadata()
			{
				lock (this)
				{
					if (_status == Status.None)
					{
						_status = Status.MetadataCompleted;
					}
				}
			}
			
			/// <summary>
			/// An empty ICollection returns early without allocating; other sequences are always
			/// appended, even when empty.
			/// </summary>
			public void AddDependencies(IEnumerable<BasePrerequisite> prerequisites)
			{
				ICollection collection = prerequisites as ICollection;

				if (collection != null)
				{
					if (collection.Count == 0)
					{
						return;
					}					
				}

				lock (this)
				{
					if (_dependencies == null)
					{
						_dependencies = new List<BasePrerequisite>();
					}
					
					_dependencies.AddRange(prerequisites);
				}
			}

			/// <summary>
			/// Example: a Multiple prerequisite whose provider the repository has not completed
			/// returns false with Default options, but completes with CompleteMultiplePrerequisites
			/// provided its dependencies complete.
			/// </summary>
			public bool CompleteProcessing(MetadataLoaderPrerequisiteCompletionOptions options)
			{
				lock (this)
				{
					if (_status == Status.Completed)
					{
						return true;
					}

					if (_status == Status.MetadataCompleted)
					{
						return CompleteProcessingWithDependencies(options);
					}

					// Also completes when the repository reports the provider as completed, even
					// if no metadata for it was read here.
					if (Repository.GetIsPrerequisiteProviderCompleted(_prerequisite))
					{
						return CompleteProcessingWithDependencies(options);	
					}

					if (options == MetadataLoaderPrerequisiteCompletionOptions.CompleteMultiplePrerequisites)
					{
						if (_status == Status.MultiplePrerequisite)
						{
							return CompleteProcessingWithDependencies(options);							
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Status becomes Completed only after every dependency has completed. On failure it
			/// stays unchanged so a later round can retry, though dependencies completed before the
			/// failing one stay completed.
			/// </summary>
			private bool CompleteProcessingWithDependencies(MetadataLoaderPrerequisiteCompletionOptions options)
			{
				if (!CompleteDependencies(options))
				{
					return false;
				}

				_status = Status.Completed;
				Repository.CompletePrerequisiteProvider(_prerequisite);
				return true;
			}

			private bool CompleteDependencies(MetadataLoaderPrerequisiteCompletionOptions options)
			{
				if (_dependencies == null)
				{
					return true;
				}

				foreach (BasePrerequisite dependency in _dependencies)
				{
					MetadataLoaderPrerequisiteCompletion prerequisiteCompletion = _owner.GetPrerequisiteCompletion(dependency);

					if (!prerequisiteCompletion.CompleteProcessing(options))
					{
						return false;
					}
				}

				return true;
			}
		}
	}	
}
