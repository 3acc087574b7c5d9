/*
 * Keeps one lazily created provider proxy per prerequisite key and answers permission, fault and
 * value queries by sending each prerequisite in an expression to its proxy. Metadata passed to
 * ProcessMetadata is visited in two ways. A plain required prerequisite only gets a proxy.
 * Provider metadata starts an asynchronous pipeline: it evaluates the provider's permission
 * expression, gathers its required prerequisites into a callback context, runs the provider
 * factory, and registers a decorator task on the proxy of every prerequisite the provider
 * supplies. Each proxy is tied to the metadata batch that is current when it is created and is
 * completed when that batch ends, so StartNewMetadataBatch and CompleteMetadataBatch bracket
 * metadata processing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Context;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Core.Logging;
using GarlaTro.Core.Metadata;
using GarlaTro.Core.Prerequisites;
using GarlaTro.Core.Providers;
using GarlaTro.Core.Providers.PrerequisiteProviderFactories;

namespace GarlaTro.Core
{
   public sealed class PrerequisiteRepository : IPrerequisiteRepositoryController, IPrerequisiteRepository
   {
      /// <summary>
      /// Carries the repository's cancellation token and scheduler, so continuations started
      /// through it run on the scheduler passed to the constructor.
      /// </summary>
      private readonly TaskFactory _factory;

      private readonly IPrerequisiteRepositoryLoggingStrategy _loggingStrategy;
      private readonly IPrerequisiteExpressionEvaluator _expressionEvaluator;
      private readonly IPrerequisiteProviderDecoratorFactory _prerequisiteProviderFactory;
      /// <summary>
      /// Closed by the first CloseAsync; every public member that calls ThrowIfDisposed fails after
      /// that.
      /// </summary>
      private readonly Latch _disposed = new Latch();
      private readonly CancellationTokenSource _tokenSource;
      private readonly MetadataHandler _metadataHandler;

      /// <summary>
      /// Keyed by ToProviderKey, so different prerequisites that map to the same key share one
      /// proxy.
      /// </summary>
      private readonly ConcurrentDictionary<BasePrerequisite,IPrerequisiteProviderDecoratorProxy> _providers;
      /// <summary>
      /// Already completed. Installing it as the current batch makes proxies created later complete
      /// as soon as their continuation runs.
      /// </summary>
      private readonly TaskCompletionSource<bool> _emptyMetadataBatchTaskSource;
      private readonly Task<IPrerequisiteCallbackContext> _restrictedCallbackContextTask;
      private readonly Task<IPrerequisiteCallbackContext> _succeededCallbackContextTask;
      private readonly IDisposalContextController _disposalContextController;
      private readonly IInstanceContextFactory _instanceContextScopeFactory;

      /// <summary>
      /// Replaced atomically by the batch methods; proxies created while a source is current are
      /// completed when that source gets a result.
      /// </summary>
      private TaskCompletionSource<bool> _metadataBatchTask;

      public PrerequisiteRepository(IPrerequisiteRepositoryLoggingStrategy loggingStrategy, TaskScheduler scheduler)
         : this(loggingStrategy, scheduler, new CancellationTokenSource()) {}

      internal PrerequisiteRepository(IPrerequisiteRepositoryLoggingStrategy loggingStrategy, TaskScheduler scheduler, CancellationTokenSource tokenSource)
         : this(
                loggingStrategy,
                scheduler,
                tokenSource,
                new PrerequisiteExpressionEvaluator(scheduler, tokenSource.Token),
                new PrerequisiteProviderDecoratorFactory(scheduler, tokenSource.Token),
                InstanceContextFactory.Default.CreateDisposalScope(WellKnownCoreContexts.Container, scheduler),
                InstanceContextFactory.Default)
      {}

      internal PrerequisiteRepository(
         IPrerequisiteRepositoryLoggingStrategy loggingStrategy,
         TaskScheduler scheduler,
         CancellationTokenSource tokenSource,
         IPrerequisiteExpressionEvaluator expressionEvaluator,
         IPrerequisiteProviderDecoratorFactory prerequisiteProviderFactory,
         IDisposalContextController disposalContextController,
         IInstanceContextFactory instanceContextScopeFactory)
      {
         Guard.ArgumentIsNotNull(loggingStrategy, "loggingStrategy");
         Guard.ArgumentIsNotNull(scheduler, "scheduler");
         Guard.ArgumentIsNotNull(expressionEvaluator, "expressionEvaluator");
         Guard.ArgumentIsNotNull(prerequisiteProviderFactory, "prerequisiteProviderFactory");
         Guard.ArgumentIsNotNull(disposalContextController, "disposalContextController");
         Guard.ArgumentIsNotNull(tokenSource, "tokenSource");
         Guard.ArgumentIsNotNull(instanceContextScopeFactory, "instanceContextScopeFactory");

         _loggingStrategy = loggingStrategy;
         _expressionEvaluator = expressionEvaluator;
         _disposalContextController = disposalContextController;
         _instanceContextScopeFactory = instanceContextScopeFactory;
         _prerequisiteProviderFactory = prerequisiteProviderFactory;
         _tokenSource = tokenSource;
         _metadataHandler = new MetadataHandler(this);

         _providers = new ConcurrentDictionary<BasePrerequisite,IPrerequisiteProviderDecoratorProxy>();
         _factory = new TaskFactory(_tokenSource.Token, TaskCreationOptions.None, TaskContinuationOptions.None, scheduler);
         _metadataBatchTask = new TaskCompletionSource<bool>();
         _emptyMetadataBatchTaskSource = new TaskCompletionSource<bool>();
         // The value false is only there to complete the task; the proxies' continuations ignore
         // the result.
         _emptyMetadataBatchTaskSource.SetResult(false);

         // Both cached contexts share a completed task holding no exception and the instance scope
         // captured here. They differ only in their first boolean flag and are reused for every
         // answer with no prerequisites or with permission denied.
         Task<Exception> exceptionTask = ThreadingExtensions.FromValue<Exception>(null);
         IInstanceContextScope defaultScope = instanceContextScopeFactory.CaptureScope();
         _succeededCallbackContextTask = ThreadingExtensions.FromValue<IPrerequisiteCallbackContext>(new PrerequisiteCallbackContext(this, defaultScope, exceptionTask, true, false));
         _restrictedCallbackContextTask = ThreadingExtensions.FromValue<IPrerequisiteCallbackContext>(new PrerequisiteCallbackContext(this, defaultScope, exceptionTask, false, false));
      }

      #region IPrerequisiteRepository members

      public bool IsRegistered(BasePrerequisite prerequisite)
      {
         Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
         ThrowIfDisposed();

         // Uses the provider key. Unlike the query methods, this check never creates a proxy.
         return _providers.ContainsKey(prerequisite.ToProviderKey());
      }

      public Task<bool> GetIsFaultedAsync(BasePrerequisiteExpression expression)
      {
         Guard.ArgumentIsNotNull(expression, "expression");
         ThrowIfDisposed();

         // The evaluator calls GetIsFaultedAsyncInternal for each prerequisite it meets in the
         // expression, and that method asks the matching proxy.
         return _expressionEvaluator.EvaluateAsync(expression, GetIsFaultedAsyncInternal);
      }

      public Task<bool> GetIsPermittedAsync(BasePrerequisiteExpression expression)
      {
         Guard.ArgumentIsNotNull(expression, "expression");
         ThrowIfDisposed();

         ILoggingScope<Task<bool>> loggingScope = _loggingStrategy.LogAsyncPermissionEvaluation(expression);
         // The evaluator task is handed to the logging scope before it is returned, so logging can
         // observe its completion.
         using (loggingScope.BeginScope()) {
            Task<bool> evaluator = _expressionEvaluator.EvaluateAsync(expression, GetIsPermittedAsyncInternal);
            loggingScope.Complete(evaluator);
            return evaluator;
         }
      }

      public IObservable<bool> ObservePermission(BasePrerequisiteExpression expression)
      {
         Guard.ArgumentIsNotNull(expression, "expression");
         ThrowIfDisposed();

         ILoggingScope<IObservable<bool>> loggingScope = _loggingStrategy.LogObservablePermissionEvaluation(expression);
         using (loggingScope.BeginScope()) {
            IObservable<bool> evaluator = _expressionEvaluator.ObservableEvaluate(expression, ObservePermissionInternal);
            loggingScope.Complete(evaluator);
            return evaluator;
         }
      }

      public bool GetIsPermitted(BasePrerequisiteExpression expression)
      {
         Guard.ArgumentIsNotNull(expression, "expression");
         ThrowIfDisposed();

         ILoggingScope<bool> loggingScope = _loggingStrategy.LogPermissionEvaluation(expression);
         using (loggingScope.BeginScope()) {
            bool result = _expressionEvaluator.Evaluate(expression, GetIsPermittedInternal);
            loggingScope.Complete(result);
            return result;
         }
      }

      public Task<T> GetValueAsync<T>(Prerequisite<T> prerequisite)
      {
         Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
         ThrowIfDisposed();

         // The proxy is looked up, and created if absent, inside a resolution scope.
         using (_instanceContextScopeFactory.BeginResolutionScope()) {
            IPrerequisiteProviderDecorator proxy = GetProviderProxy(prerequisite);
            return proxy.GetValueAsync<T>(prerequisite);
         }
      }

      public T GetValue<T>(Prerequisite<T> prerequisite)
      {
         Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
         ThrowIfDisposed();

         using (_instanceContextScopeFactory.BeginResolutionScope()) {
            IPrerequisiteProviderDecorator proxy = GetProviderProxy(prerequisite);
            return proxy.GetValue<T>(prerequisite);
         }
      }

      public Task<IPrerequisiteCallbackContext> GetCallbackContextAsync(PrerequisiteMetadata metadata)
      {
         Guard.ArgumentIsNotNull(metadata, "metadata");
         ThrowIfDisposed();

         // Captured on the caller's thread so the continuation, which runs on the repository
         // scheduler, can restore the caller's instance context.
         IInstanceContextScope contextScope = _instanceContextScopeFactory.CaptureScope();
         ILoggingScope<Task<IPrerequisiteCallbackContext>> loggingScope = _loggingStrategy.LogCallbackContextEvaluation(metadata);

         using (loggingScope.BeginScope()) {
            // Permitted metadata gets a context built from its required prerequisites; denied
            // metadata gets the cached restricted context. The nested task is unwrapped into one
            // result.
            return GetIsPermittedAsync(metadata.Expression).ContinueWith<Task<IPrerequisiteCallbackContext>>(
               permissionTask => {
                  using (loggingScope.BeginScope()) {
                     using (contextScope.BeginScope()) {
                        // If permission evaluation faulted, reading Result throws inside the
                        // continuation, so the returned task faults as well.
                        Task<IPrerequisiteCallbackContext> result = permissionTask.Result
                                                                       ? BuildCallbackContextAsync(metadata.Prerequisites, contextScope)
                                                                       : _restrictedCallbackContextTask;
                        loggingScope.Complete(result);
                        return result;
                     }
                  }
               },
               _factory.Scheduler).Unwrap(_factory.Scheduler);
         }
      }

      public IPrerequisiteRepository CreateContextRepository(IInstanceContextScope instanceContextScope)
      {
         Guard.ArgumentIsNotNull(instanceContextScope, "instanceContextScope");

         // The decorator forwards to this repository with the given instance scope; no disposal
         // check is made here.
         return new ContextPrerequisiteRepositoryDecorator(this, instanceContextScope);
      }

      #endregion

      #region IPrerequisiteRepositoryController members

      public bool GetIsPrerequisiteProviderCompleted(BasePrerequisite prerequisite)
      {
         Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
         // Has no disposal check, and creates a proxy for the key if none exists yet.
         return GetProviderProxy(prerequisite).IsCompleted;
      }

      public void CompletePrerequisiteProvider(BasePrerequisite prerequisite)
      {
         Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
         ThrowIfDisposed();

         GetProviderProxy(prerequisite).Complete();
      }

      public Task CloseAsync()
      {
         // Only the first call gets through. It closes the disposal context, then disposes the
         // logging strategy and token source whether or not that close succeeded.
         if (_disposed.TryEnter()) {
            return _disposalContextController.CloseAsync()
                                             .ContinueWith(
                                                _ => {
                                                   _loggingStrategy.Dispose();
                                                   _tokenSource.Dispose();
                                                },
                                                _factory.Scheduler);
         }

         // Later calls return at once and do not wait for the first close to finish.
         return ThreadingExtensions.TrueTask;
      }

      public void Stop()
      {
         ThrowIfDisposed();
         // Cancels the token that the task factory and the evaluator and provider factories were
         // built with.
         _tokenSource.Cancel();
      }

      public void StartNewMetadataBatch()
      {
         ThrowIfDisposed();
         // Example: while batch A is current, proxies P1 and P2 are created. Swapping in batch B
         // and completing A lets P1 and P2 complete, while proxies created next wait for B.
         TaskCompletionSource<bool> nextBatchTask = new TaskCompletionSource<bool>();
         Interlocked.Exchange(ref _metadataBatchTask, nextBatchTask)
                    .TrySetResult(true);
      }

      public void CompleteMetadataBatch()
      {
         ThrowIfDisposed();
         // After this, new proxies receive the completed empty source. Calling it again only
         // completes that source, which is already done.
         Interlocked.Exchange(ref _metadataBatchTask, _emptyMetadataBatchTaskSource)
                    .TrySetResult(true);
      }

      public void ProcessMetadata(BaseMetadata metadata)
      {
         ThrowIfDisposed();
         // Double dispatch into MetadataHandler, which either registers a proxy or initializes a
         // provider.
         metadata.Accept(_metadataHandler);
      }

      #endregion

      private void ThrowIfDisposed()
      {
         if (_disposed.IsClosed) {
            throw new ObjectDisposedException(ToString());
         }
      }

      private Task<IPrerequisiteCallbackContext> BuildCallbackContextAsync(IEnumerable<RequiredPrerequisite> prerequisites, IInstanceContextScope contextScope)
      {
         // The sequence is enumerated twice, here and in the loop. With none, the shared succeeded
         // context is returned without waiting.
         int prerequisiteCount = prerequisites.Count();
         if (prerequisiteCount == 0) {
            // NOTE: If there are no prerequisites, return the cached succeeded task.
            return _succeededCallbackContextTask;
         }

         int count = 0;
         Task[] tasks = new Task[prerequisiteCount];
         // Holds the per-prerequisite tasks so callers can read values or fault states once they
         // complete.
         CachingPrerequisiteCallbackContext context = new CachingPrerequisiteCallbackContext(this, contextScope, _factory);
         foreach (RequiredPrerequisite requiredPrerequisite in prerequisites) {
            BasePrerequisite basePrerequisite = requiredPrerequisite.Prerequisite;
            IPrerequisiteProviderDecoratorProxy proxy = GetProviderProxy(basePrerequisite);
            // Push model waits for the prerequisite's value. Pull model only waits until its fault
            // state is known.
            if (requiredPrerequisite.Options == RequiredPrerequisiteOptions.PushModel) {
               Task valueTask = proxy.GetValueAsync(basePrerequisite);
               context.AddValueTask(basePrerequisite, valueTask);
               tasks[count++] = valueTask;
            } else if (requiredPrerequisite.Options == RequiredPrerequisiteOptions.PullModel) {
               Task<bool> resultTask = proxy.GetIsFaultedAsync(basePrerequisite);
               context.AddProviderTask(basePrerequisite, resultTask);
               tasks[count++] = resultTask;
            }
         }

         // ContinueWhenAll runs when every task finishes, whether it faulted or not, so the
         // context is always produced. Faults stay on the individual tasks inside it. Passing
         // CancellationToken.None overrides the factory's token for this continuation.
         return _factory.ContinueWhenAll<IPrerequisiteCallbackContext>(tasks, _ => context, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, _factory.Scheduler);
      }

      private Task<bool> GetIsPermittedAsyncInternal(BasePrerequisite prerequisite)
      {
         return GetProviderProxy(prerequisite).GetIsPermittedAsync(prerequisite);
      }

      private bool GetIsPermittedInternal(BasePrerequisite prerequisite)
      {
         return GetProviderProxy(prerequisite)
            .GetIsPermitted(prerequisite);
      }

      private IObservable<bool> ObservePermissionInternal(BasePrerequisite prerequisite)
      {
         return GetProviderProxy(prerequisite).ObservePermission(prerequisite);
      }

      private Task<bool> GetIsFaultedAsyncInternal(BasePrerequisite prerequisite)
      {
         return GetProviderProxy(prerequisite).GetIsFaultedAsync(prerequisite);
      }

      private void InitializeProvider(PrerequisiteProviderMetadata metadata)
      {
         // Everything below runs inside the logging scope and a resolution scope, so the captured
         // context scope reflects that resolution.
         IPrerequisiteProviderLoggingScope loggingScope = _loggingStrategy.LogPrerequisiteProviderEvaluation(metadata);
         using (loggingScope.BeginScope()) {
            using (_instanceContextScopeFactory.BeginResolutionScope()) {
               IInstanceContextScope contextScope = _instanceContextScopeFactory.CaptureScope();
               Task<IPrerequisiteCallbackContext> contextTask = GetCallbackContextAsync(metadata.RequiredPrerequisiteMetadata);
               loggingScope.Complete(contextTask);

               // The provider instance is created only after the callback context is known; the
               // continuation's nested task is unwrapped.
               Task<ProviderInstanceContext> instanceContextTask = contextTask.ContinueWith(
                                                                                 task => CreateProviderContainerAsync(task.Result, metadata, contextScope, loggingScope),
                                                                                 _factory.Scheduler)
                                                                              .Unwrap(_factory.Scheduler);
               foreach (BasePrerequisite providedPrerequisite in metadata.Prerequisites) {
                  // A separate local gives each continuation its own prerequisite instead of the
                  // shared loop variable.
                  BasePrerequisite prerequisite = providedPrerequisite;
                  IPrerequisiteProviderDecoratorProxy proxy = GetProviderProxy(providedPrerequisite);
                  // All supplied prerequisites share one provider instance but each gets its own
                  // decorator, created after the instance context is ready.
                  Task<IPrerequisiteProviderDecorator> providerTask = instanceContextTask.ContinueWith(task => task.Result.CreateProviderDecorator(prerequisite), _factory);
                  proxy.RegisterProviderTask(providerTask);
               }
            }
         }
      }

      private Task<ProviderInstanceContext> CreateProviderContainerAsync(
         IPrerequisiteCallbackContext callbackContext,
         PrerequisiteProviderMetadata metadata,
         IInstanceContextScope instanceContextScope,
         IPrerequisiteProviderLoggingScope loggingScope)
      {
         ProviderInstanceContext instanceContext = new ProviderInstanceContext(this, metadata, callbackContext);

         // A faulted context records its failure reason wrapped in a provider exception. No
         // provider instance is created, and each decorator becomes a faulted one.
         if (callbackContext.IsFaulted) {
            return callbackContext.GetFailureReasonAsync()
                                  .ContinueSynchronouslyWith(
                                                               failure => {
                                                                  instanceContext.SetError(new PrerequisiteProviderException(instanceContext.Metadata.GetDescription(), failure.Result));
                                                                  return instanceContext;
                                                               },
                                                               _factory.Scheduler);
         }

         // Denied permission also skips creation and records a permission exception.
         if (!callbackContext.IsPermitted) {
            instanceContext.SetError(new PermissionDeniedException(metadata.GetDescription()));
            return ThreadingExtensions.FromValue(instanceContext);
         }

         // With no scheduler resolved, the factory runs synchronously on the current continuation
         // thread; otherwise it is started on that scheduler.
         if (instanceContext.Scheduler == null) {
            return ThreadingExtensions.FromValue(CreateProviderContainer(instanceContext, instanceContextScope, loggingScope));
         }

         return Task<ProviderInstanceContext>.Factory.StartNew(
                                                    () => CreateProviderContainer(instanceContext, instanceContextScope, loggingScope),
                                                    CancellationToken.None,
                                                    TaskCreationOptions.None,
                                                    instanceContext.Scheduler);
      }

      private ProviderInstanceContext CreateProviderContainer(ProviderInstanceContext context, IInstanceContextScope instanceContextScope, IPrerequisiteProviderLoggingScope loggingScope)
      {
         using (loggingScope.BeginScope())
         using (instanceContextScope.BeginScope()) {
            try {
               // Invoked inside both the logging scope and the captured instance scope, so the
               // factory sees the context that was current when the metadata was processed.
               object instance = context.Metadata.PrerequisiteProviderFunc(context.CallbackContext);
               loggingScope.Complete(instance);
               // Registered before the instance is stored, so disposable providers are tracked
               // before any decorator can use them.
               RegisterDisposalProvider(context.Metadata, instance);
               context.SetProviderInstance(instance);
            } catch (Exception error) {
               PrerequisiteProviderException exception = new PrerequisiteProviderException(context.Metadata.GetDescription(), error);
               loggingScope.Complete(exception);
               context.SetError(exception);
            }

            return context;
         }
      }

      private void RegisterDisposalProvider(BaseMetadata metadata, object provider)
      {
         IDisposable disposableInstance = provider as IDisposable;
         if (disposableInstance != null) {
            // Subscribed only when the metadata applies to the disposal context's key; other
            // disposables are left alone.
            if (DisposalMetadataContext.AreApplicable(metadata, _disposalContextController.Context.ContextKey)) {
               _disposalContextController.Context.Subscribe(disposableInstance);
            }
         }
      }

      private void InitializeRequiredProxy(BasePrerequisite requiredPrerequisite)
      {
         // Creating the proxy ties it to the current metadata batch so it completes when that
         // batch ends.
         GetProviderProxy(requiredPrerequisite);
      }

      private IPrerequisiteProviderDecoratorProxy GetProviderProxy(BasePrerequisite prerequisite)
      {
         // Under contention ConcurrentDictionary may call CreateProviderProxy more than once for
         // one key, but only one result is stored and returned.
         return _providers.GetOrAdd(prerequisite.ToProviderKey(), CreateProviderProxy);
      }

      private IPrerequisiteProviderDecoratorProxy CreateProviderProxy(BasePrerequisite providerKey)
      {
         // Read before the proxy is built. The proxy completes when whichever batch was current at
         // this moment gets a result.
         Task batchTask = GetCurrentMetadataBatchTask();
         IPrerequisiteProviderDecoratorProxy proxy = _prerequisiteProviderFactory.CreateProxy(providerKey);
         proxy = _loggingStrategy.DecoratePrerequisiteProviderProxy(providerKey, proxy);

         batchTask.ContinueWith(_ => proxy.Complete(), _factory);
         return proxy;
      }

      private Task GetCurrentMetadataBatchTask()
      {
         // CompareExchange with null for both values never changes the field and serves as an
         // atomic read of it.
         return Interlocked.CompareExchange(ref _metadataBatchTask, null, null)
                           .Task;
      }

      /// <summary>
      /// Shared state for one provider instance. Its error or instance is set before any decorator
      /// is created, because decorators are built in a continuation of the task that returns this
      /// object.
      /// </summary>
      private sealed class ProviderInstanceContext
      {
         private readonly TaskScheduler _scheduler;
         private readonly PrerequisiteRepository _owner;
         private readonly PrerequisiteProviderMetadata _metadata;
         private readonly IPrerequisiteCallbackContext _callbackContext;

         private object _instance;
         private Exception _error;


         public ProviderInstanceContext(PrerequisiteRepository owner, PrerequisiteProviderMetadata metadata, IPrerequisiteCallbackContext callbackContext)
         {
            _owner = owner;
            _metadata = metadata;
            _callbackContext = callbackContext;
            // The scheduler is resolved through the callback context only when that context
            // succeeded and the metadata names one; otherwise it stays null and creation runs
            // synchronously.
            _scheduler = callbackContext.IsSucceeded && metadata.Scheduler != null
                            ? _callbackContext.Get(metadata.Scheduler)
                            : null;
         }

         public TaskScheduler Scheduler
         {
            get { return _scheduler; }
         }

         public PrerequisiteProviderMetadata Metadata
         {
            get { return _metadata; }
         }

         public IPrerequisiteCallbackContext CallbackContext
         {
            get { return _callbackContext; }
         }

         public PrerequisiteRepository Owner
         {
            get { return _owner; }
         }

         public void SetError(Exception error)
         {
            _error = error;
         }

         public void SetProviderInstance(object instance)
         {
            _instance = instance;
         }

         public IPrerequisiteProviderDecorator CreateProviderDecorator(BasePrerequisite prerequisite)
         {
            // A recorded error takes priority, so failed or denied providers produce faulted
            // decorators.
            if (_error != null) {
               return Owner._prerequisiteProviderFactory.CreateFaulted(_error);
            }

            return Owner._prerequisiteProviderFactory.Create(new PrerequisiteProviderInstanceContext(this, prerequisite), _instance);
         }
      }

      /// <summary>
      /// Exposes one supplied prerequisite together with its provider's shared scheduler, metadata,
      /// callback context and instance factory.
      /// </summary>
      private sealed class PrerequisiteProviderInstanceContext : IPrerequisiteProviderContext
      {
         private readonly ProviderInstanceContext _context;
         private readonly BasePrerequisite _prerequisite;

         public PrerequisiteProviderInstanceContext(ProviderInstanceContext context, BasePrerequisite prerequisite)
         {
            _context = context;
            _prerequisite = prerequisite;
         }

         public TaskScheduler Scheduler
         {
            get { return _context.Scheduler; }
         }

         public BasePrerequisite Prerequisite
         {
            get { return _prerequisite; }
         }

         public PrerequisiteProviderMetadata Metadata
         {
            get { return _context.Metadata; }
         }

         public IPrerequisiteCallbackContext CallbackContext
         {
            get { return _context.CallbackContext; }
         }

         public IInstanceContextFactory InstanceContextFactory
         {
            get { return _context.Owner._instanceContextScopeFactory; }
         }
      }

      /// <summary>
      /// Routes visited metadata back to the repository's private initialization methods.
      /// </summary>
      private sealed class MetadataHandler : BaseMetadataVisitor
      {
         private readonly PrerequisiteRepository _owner;

         public MetadataHandler(PrerequisiteRepository owner)
         {
            _owner = owner;
         }

         /// <summary>
         /// A required prerequisite only needs its proxy created.
         /// </summary>
         public override void VisitLeave(BasePrerequisite metadata)
         {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            _owner.InitializeRequiredProxy(metadata);
         }

         /// <summary>
         /// Provider metadata starts the full provider initialization pipeline.
         /// </summary>
         public override void VisitLeave(PrerequisiteProviderMetadata metadata)
         {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            _owner.InitializeProvider(metadata);
         }
      }
   }
}
