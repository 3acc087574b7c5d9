using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.Components
{
    /// <summary>
    /// An abstract basic implementation of an uiComponent, that encapsulates shared behaviors and may be easily extended for
    /// concrete task.
    /// 
    /// Event handling rules:
    /// - a component doesn't subscribe to part events by default. The subscription occurs when component is binded to the parts, e.g.
    ///   when any event subscribed.
    /// - a component notifies about the state of it's parts using protected 'On' methods. Each method corresponds to a method of a
    ///   part instance.
    /// 
    /// </summary>
    public abstract class BaseUiComponent : IUiComponent, IControllerProvider, IOrderComponentPart, ITitleComponentPart, ITaskFactoryComponentPart, IParentRegionController, IPermissionComponentPart, IObservablePermissionComponentPart, IDestroyComponentPart, IFreezableController
    {
    	/// <summary>
    	/// Besides holding keyed handlers, this list is the lock for all _state flag changes and
    	/// for the observable permission field.
    	/// </summary>
    	private readonly EventHandlerList           _eventHandlerList;
    	private readonly TaskFactory                _taskFactory;
    	private readonly UiKey                      _componentKey;
    	private readonly IParentRegionControllerPart _parentRegionControllerPart;

    	/// <summary>
    	/// Read and written only under the _eventHandlerList lock.
    	/// </summary>
    	private IObservable<bool>           _observablePermission;
    	/// <summary>
    	/// Bit flags from State; every write happens under the _eventHandlerList lock, while some
    	/// reads check a flag first without the lock.
    	/// </summary>
    	private State                       _state;
    	/// <summary>
    	/// Volatile so the Metadata getter and TryGetController can read it without taking a lock.
    	/// </summary>
    	private volatile ComponentMetadata  _metadata;
    	/// <summary>
    	/// Accessed only through Interlocked so 64-bit reads and writes cannot tear on a 32-bit
    	/// process.
    	/// </summary>
    	private long                        _order;

        [Flags]
        private enum State
        {
            /// <summary>
            /// Set once by BindParts; after that the TitlePart subscription and OnBindParts do not
            /// run again.
            /// </summary>
            PartsInitialized                      = 0x1,
            /// <summary>
            /// Set once by Destroy; a second Destroy call returns early and raises nothing.
            /// </summary>
            Destroyed                             = 0x2,
            IsPermitted                           = 0x4,
            /// <summary>
            /// Never cleared once set, which is what makes the lock-free check in IsFrozen valid.
            /// </summary>
            Frozen                                = 0x8,
            /// <summary>
            /// Set once by BindParentRegionControllerPart, so the RegionKeyChanged forwarding
            /// handler is attached once.
            /// </summary>
            ParentRegionControllerPartSusbscirbed = 0x10,
        }

        /// <summary>
        /// A task that contains an empty layout.
        /// </summary>
        public static readonly Task<StateData> EmptyLayoutTask = ThreadingExtensions.FromValue((StateData)null);

        /// <summary>
        /// Shared by all instances and also used as the lock in AddHandler and RemoveHandler.
        /// </summary>
        private static readonly object TitleChangedEventKey = new object();

        /// <summary>
        /// Initializes new instance to use.
        /// </summary>
        /// <param name="componentKey">The key, that represents contained component instances concrete region.</param>
        /// <param name="regionKey">The key, that represents contained component instances concrete region.</param>
        /// <param name="taskFactory">Internal task factory, that's used to orchestrate component API calls and whose threads are used to handle component events by UI.</param>
        protected BaseUiComponent(UiKey componentKey, UiKey regionKey, TaskFactory taskFactory)
        {
            _componentKey = componentKey;
            _taskFactory = taskFactory;

            _eventHandlerList = new EventHandlerList();
            // The region is fixed at construction; MoveToRegion and RegionKeyChanged depend on
            // what this part does with that request.
            _parentRegionControllerPart = new ConstantParentRegionControllerPart(regionKey);
        }


        /// <summary>
        /// An event, that's raised when the destroy process begins.
        /// </summary>
        public event EventHandler Destroyed
        {
            add
            {
                // Subscribing to Destroyed is one of the points that binds the parts, so later
                // part changes raise this component's events.
                BindParts();
                // A plain delegate field rather than the keyed list, so these handlers survive the
                // list's disposal in Destroy and can still run afterwards.
                DestroyedInternal += value;
            }
            remove
            {
                DestroyedInternal -= value;
            }
        }

        /// <summary>
        /// An event, that's raised from <see cref="IParentRegionController.ParentRegionController"/> when the region
        /// that the container instance is located in was changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged;

        /// <summary>
        /// An event, that's raised when the component is frozen.
        /// </summary>
        public event EventHandler<EventArgs> Frozen;

        /// <summary>
        /// A notification that a property value has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged
        {
            add
            {
                AddHandler(TitleChangedEventKey, value);
            }
            remove
            {
                RemoveHandler(TitleChangedEventKey, value);
            }
        }

        private event EventHandler DestroyedInternal;

        /// <summary>
        ///  Gets the component key.
        /// </summary>
        public UiKey ComponentKey
        {
            get
            {
                return _componentKey;
            }
        }

        /// <summary>
        /// Gets the key of the region that holds this component.
        /// To subscribe to changes of this property use <see cref="RegionKeyChanged" /> event.
        /// </summary>
        public UiKey RegionKey
        {
            get
            {
                // The first read of RegionKey attaches the forwarding handler, so RegionKeyChanged
                // works only after RegionKey or MoveToRegion has been used.
                return BindParentRegionControllerPart().RegionKey;
            }
        }

        /// <summary>
        /// Metadata of the component. Meta data contains all the signaling information about the component behaviors.
        /// 
        /// </summary>
        /// <exception cref="InvalidOperationException">If component is frozen.</exception>
        public ComponentMetadata Metadata
        {
            get
            {
                // No frozen check and no lock on reads; the volatile field is enough for a single
                // reference.
                return _metadata;
            }
            set
            {
                ValidateIsFrozen();

                _metadata = value;
            }
        }

        /// <summary>
        /// Indicates, whether the component is already destroyed or not.
        /// </summary>
        public bool IsDestroyed
        {
            get
            {
                lock (_eventHandlerList)
                {
                    return (_state & State.Destroyed) == State.Destroyed;
                }
            }
        }

        /// <summary>
        /// Gets, whether the component is frozen and could not be changed.
        /// </summary>
        public bool IsFrozen
        {
            get
            {
                // Avoid locks after freezing.
                if ((_state & State.Frozen) == State.Frozen)
                {
                    return true;
                }

                lock (_eventHandlerList)
                {
                    return (_state & State.Frozen) == State.Frozen;
                }
            }
        }

        /// <summary>
        /// Gets or sets human-readable title of the component.
        /// </summary>
        public string Title
        {
            get
            {
                // Neither the getter nor the setter checks the frozen state, so Title can still be
                // set after Freeze.
                return SafeExecute(() => TitlePart.Title);
            }
            set
            {
                SafeExecute(() => TitlePart.Title = value);
            }
        }

        /// <summary>
        /// Gets or sets whether permitted to interact with it.
        /// Permission is stated by the presence of the <see cref="State.IsPermitted"/> flag in a <see cref="_state"/> field.
        /// </summary>
        public bool IsPermitted
        {
            get
            {
                lock (_eventHandlerList)
                {
                    return (_state & State.IsPermitted) == State.IsPermitted;
                }
            }
            set
            {
                // Checked outside the lock, so a Freeze that lands between this check and the
                // write does not stop the write.
                ValidateIsFrozen();

                lock (_eventHandlerList)
                {
                    if (value)
                    {
                        _state |= State.IsPermitted;
                    }
                    else
                    {
                        _state &= ~State.IsPermitted;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the observable permission of the component.
        /// </summary>
        public IObservable<bool> ObservablePermission
        {
            get
            {
                lock (_eventHandlerList)
                {
                    return _observablePermission;
                }
            }
            set
            {
                ValidateIsFrozen();

                lock (_eventHandlerList)
                {
                    _observablePermission = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets order, that represents component <see cref="RegionKey"/>-identified region order priority.
        /// </summary>
        public long Order
        {
            get
            {
                // A CompareExchange of 0 with 0 never changes the value and serves as an atomic
                // 64-bit read.
                return Interlocked.CompareExchange(ref _order, 0, 0);
            }
            set
            {
                ValidateIsFrozen();

                Interlocked.Exchange(ref _order, value);
            }
        }
        /// <summary>
        /// A task factory instance, that's used to handle component controller API calls.
        /// This instance must be used to start new task instances, instead of creating new <see cref="Thread" /> instances manually.
        /// </summary>
        public virtual TaskFactory TaskFactory
        {
            get
            {
                return _taskFactory;
            }
        }

        /// <summary>
        /// A parent region controller part instance, that is used to control and monitor the location of the component in any hierarchy of regions.
        /// </summary>
        public virtual IParentRegionControllerPart ParentRegionControllerPart
        {
            get
            {
                return _parentRegionControllerPart;
            }
        }

        /// <summary>
        /// Title controller part implementation.
        /// </summary>
        public abstract ITitleComponentPart TitlePart { get; }

        /// <summary>
        /// Tries to get controller by specified type.
        /// </summary>
        /// <typeparam name="TController">The controller type to return.</typeparam>
        /// <param name="controller">The controller instance or null, if the one is not found.</param>
        /// <returns>True, if the controller is found and is not null.</returns>
        public virtual bool TryGetController<TController>(out TController controller) where TController : class
        {
            // Metadata is returned through this lookup, and is null until the Metadata property is
            // set.
            if (typeof(TController) == typeof(ComponentMetadata))
            {
                controller = _metadata as TController;
                return controller != null;
            }

            // Any other controller type resolves only if this component implements it itself; for
            // example, asking for ITitleController returns this instance.
            controller = this as TController;
            return controller != null;
        }

        /// <summary>
        /// Getst the layout of the contained component instance.
        /// </summary>
        /// <returns>Always <see cref="EmptyLayoutTask" />.</returns>
        public virtual Task<StateData> GetComponentContainerLayoutAsync()
        {
            // One shared completed task whose result is null, so every instance returns the same
            // object.
            return EmptyLayoutTask;
        }

        /// <summary>
        /// Moves the component to the specified region.
        /// </summary>
        /// <param name="regionKey">A target region key that must be applied to a <see cref="ParentRegionControllerPart"/>.</param>
        /// <returns>A task, that represents regionKey moving.</returns>
        public Task<UiKey> MoveToRegion(UiKey regionKey)
        {
            return BindParentRegionControllerPart().MoveToRegion(regionKey);
        }

        /// <summary>
        /// Freeze the state of the component. After the freeze any state controls will cause <see cref="InvalidOperationException" /> exception.
        /// </summary>
        public void Freeze()
        {
            lock (_eventHandlerList)
            {
                // Set before the event is raised, so handlers of Frozen already see IsFrozen as
                // true.
                _state |= State.Frozen;
            }

            // Raised on every call, including repeated Freeze calls on an already frozen
            // component.
            RaiseEvent(Frozen, EventArgs.Empty);
        }

        /// <summary>
        /// Destroys the component.
        /// Subsequent calls have no effect.
        /// </summary>
        public void Destroy()
        {
            lock (_eventHandlerList)
            {
                // Skip already destroyed components.
                if ((_state & State.Destroyed) == State.Destroyed)
                {
                    return;
                }

                _state |= State.Destroyed;

                // Disposing drops every keyed handler, so Title and selection events raised after
                // this call reach no one.
                _eventHandlerList.Dispose();
            }

            // Runs outside the lock so overrides and Destroyed handlers can use members that take
            // the same lock.
            OnDestroyed();
            // Raised from the separate DestroyedInternal delegate because the keyed list was
            // already disposed above.
            RaiseEvent(DestroyedInternal, EventArgs.Empty);
        }

        /// <summary>
        /// Implementation of binding component to part instances.
        /// </summary>
        protected virtual void OnBindParts()
        {
        }

        /// <summary>
        /// Invoked when component is in the destroy process.
        /// </summary>
        protected virtual void OnDestroyed()
        {
        }

        /// <summary>
        /// Raises the <see cref="RegionKeyChanged"/> event.
        /// </summary>
        /// <param name="arguments">The event data.</param>
        protected virtual void OnRegionKeyChanged(PropertyChangedEventArgs<UiKey> arguments)
        {
        	RaiseEvent(RegionKeyChanged, arguments);
        }

        /// <summary>
        /// Raises the <see cref="TitleChanged" /> property.
        /// </summary>
        /// <param name="arguments">The event data.</param>
        protected virtual void OnTitleChanged(PropertyChangedEventArgs<string> arguments)
        {
            RaiseEvent(TitleChangedEventKey, arguments);
        }

        /// <summary>
        /// Adds to the list of event handlers for the component the delegate specified by event key.
        /// </summary>
        /// <param name="eventKey">An event key for to get the event handler list for. This list will be be searched for the event handler associated with the specified value.
        /// If no handler currently exists, this method will create an entry in the list with the specified value as the key and the delegate as the handler.</param>
        /// <param name="handler">The event handler delegate to add.</param>
        protected void AddHandler(object eventKey, Delegate handler)
        {
            // Adding any keyed handler triggers the one-time part binding; removing one never
            // unbinds.
            BindParts();

            // Locks on the event key object, which is shared by all instances, rather than on this
            // instance's list.
            lock (eventKey)
            {
                _eventHandlerList.AddHandler(eventKey, handler);
            }
        }

        /// <summary>
        /// Removes from the list of event handlers for the component the event handler that is associated with the
        /// specified key, which causes the component to ignore the event notification.
        /// </summary>
        /// <param name="eventKey">An event key for to search the event handler list for.</param>
        /// <param name="handler">The event handler delegate to remove.</param>
        protected void RemoveHandler(object eventKey, Delegate handler)
        {
            lock (eventKey)
            {
                _eventHandlerList.RemoveHandler(eventKey, handler);
            }
        }

        /// <summary>
        /// Raises the event from specified event-key delegate with plain <see cref="EventArgs" />.
        /// This is same as <see cref="RaiseEvent{TEventArgs}(Object, TEventArgs)" /> except non-generic.
        /// <param name="eventKey">An event key for to search the event handler list for.</param>
        /// <param name="arguments">The event data.</param>
        /// </summary>
        protected void RaiseEvent(object eventKey, EventArgs arguments)
        {
            // The indexer returns null for a key with no handlers. A delegate of a different type
            // stored under the key makes this cast throw.
            var handler = (EventHandler) _eventHandlerList[eventKey];

            if (handler != null)
            {
                // Handlers run synchronously on the caller's thread, not on the task scheduler.
                handler(this, arguments);
            }
        }

        /// <summary>
        /// Raises the event from specified event-key delegate with plain <see cref="EventArgs" />.
        /// This is same as <see cref="RaiseEvent{TEventArgs}(EventHandler{TEventArgs}, TEventArgs)" /> except non-generic.
        /// <param name="handler">Event handler delegate to raise the event with.</param>
        /// <param name="arguments">The event data.</param>
        /// </summary>
        protected void RaiseEvent(EventHandler handler, EventArgs arguments)
        {
            if (handler != null)
            {
                handler(this, arguments);
            }
        }

        /// <summary>
        /// Raises the event from specified event-key delegate by the specified handle method.
        /// This is usefull for events with signature that differs from <see cref="EventHandler{TEventArgs}" />,
        /// but <paramref name="TEventArgs" /> must derive from <see cref="EventArgs" />.
        /// <param name="eventKey">An event key for to search the event handler list for.</param>
        /// <param name="arguments">The event data.</param>
        /// <param name="handleDelegate">A method that will handle the event.</param>
        /// </summary>
        protected void RaiseEvent<TEventHandler, TEventArgs>(object eventKey, TEventArgs arguments, Action<TEventHandler, object, TEventArgs> handleDelegate) where TEventHandler : class where TEventArgs : EventArgs
        {
            // Casting through object allows TEventHandler to be any delegate type the caller
            // stored under this key.
            var eventHandler = (TEventHandler) (object) _eventHandlerList[eventKey];

            if (eventHandler != null)
            {
                handleDelegate(eventHandler, this, arguments);
            }
        }

        /// <summary>
        /// Raises the event from specified event-key delegate with specified event data.
        /// This is same as <see cref="RaiseEvent(Object, EventArgs)" /> except generic with <paramref name="TEventArgs" /> generic argument.
        /// </summary>
        /// <typeparam name="TEventArgs">A type of event data.</typeparam>
        /// <param name="eventKey">An event key for to search the event handler list for.</param>
        /// <param name="arguments">The event data.</param>
        protected void RaiseEvent<TEventArgs>(object eventKey, TEventArgs arguments) where TEventArgs : EventArgs
        {
            var handler = (EventHandler<TEventArgs>) _eventHandlerList[eventKey];

            if (handler != null)
            {
                handler(this, arguments);
            }
        }

        /// <summary>
        /// Raises the event from specified event-key delegate with specified event data.
        /// This is same as <see cref="RaiseEvent(EventHandler, EventArgs)" /> except generic with <paramref name="TEventArgs" /> generic argument.
        /// </summary>
        /// <typeparam name="TEventArgs">A type of event data.</typeparam>
        /// <param name="handler">Event handler delegate to raise the event with.</param>
        /// <param name="arguments">The event data.</param>
        protected void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, TEventArgs arguments) where TEventArgs : EventArgs
        {
            if (handler != null)
            {
                handler(this, arguments);
            }
        }

        /// <summary>
        /// Safely executes the task by scheduling it using component's task factory.
        /// The task blocks until executed.
        /// </summary>
        /// <typeparam name="T">A type of task return result.</typeparam>
        /// <param name="getter">A delegate that produces requested value.</param>
        /// <returns>A task result.</returns>
        protected T SafeExecute<T>(Func<T> getter)
        {
            return SafeExecute(getter, _taskFactory);
        }

        /// <summary>
        /// Safely executes the action by scheduling it using component's task factory.
        /// The action blocks until executed.
        /// </summary>
        /// <param name="action">An action to execute.</param>
        protected void SafeExecute(Action action)
        {
            SafeExecute(action, _taskFactory);
        }

        /// <summary>
        /// Safely executes the task by scheduling it using specified <paramref name="taskFactory"/>.
        /// The task blocks until executed.
        /// </summary>
        /// <typeparam name="T">A type of task return result.</typeparam>
        /// <param name="getter">A delegate that produces requested value.</param>
        /// <param name="taskFactory">A task factory to use or null to execute <paramref name="getter"/> immidietly.</param>
        /// <returns>A task result.</returns>
        protected T SafeExecute<T>(Func<T> getter, TaskFactory taskFactory)
        {
            // With no task factory, the getter runs directly and its exceptions propagate
            // unchanged.
            if (taskFactory == null)
            {
                return getter();
            }

            var task = new Task<T>(getter);

            // Runs on the factory's scheduler and blocks until done. If that scheduler refuses to
            // run the task inline, RunSynchronously queues it and waits for it.
            task.RunSynchronously(taskFactory.Scheduler);

            if (task.Exception != null)
            {
                // Rethrows only the first inner exception, which loses its original stack trace,
                // so callers see the part's own exception type.
                throw task.Exception.InnerException;
            }

            return task.Result;
        }

        /// <summary>
        /// Safely executes the action by scheduling it using specified <paramref name="taskFactory"/>.
        /// The task blocks until executed.
        /// </summary>
        /// <param name="action">An action to execute.</param>
        /// <param name="taskFactory">A task factory to use or null to execute <paramref name="action"/> immidietly.</param>
        protected void SafeExecute(Action action, TaskFactory taskFactory)
        {
            if (taskFactory == null)
            {
                action();

                return;
            }

            var task = new Task(action);

            task.RunSynchronously(taskFactory.Scheduler);

            if (task.Exception != null)
            {
                throw task.Exception.InnerException;
            }
        }

        /// <summary>
        /// Safely executes the task by scheduling it using component's task factory.
        /// The task is non-blocking.
        /// </summary>
        /// <typeparam name="T">A type of task return result.</typeparam>
        /// <param name="getter">A delegate that produces requested value.</param>
        /// <returns>A new <see cref="Task" />.</returns>
        protected Task<T> SafeExecuteAsync<T>(Func<T> getter)
        {
            if (_taskFactory != null)
            {
                // StartNew here uses the factory's own scheduler and options, unlike the
                // synchronous path, which uses only its Scheduler.
                return _taskFactory.StartNew(getter);
            }

            T value;

            try
            {
                value = getter();
            }
            catch (Exception ex)
            {
                // With no factory, a failure comes back as a faulted task instead of being thrown,
                // matching the scheduled path.
                return ex.FromException<T>();
            }

            return value.FromValue();
        }

        /// <summary>
        /// Safely executes the action by scheduling it using component's task factory.
        /// The task is non-blocking.
        /// </summary>
        /// <param name="action">An action to execute.</param>
        /// <returns>A new <see cref="Task" />.</returns>
        protected Task SafeExecuteAsync(Action action)
        {
            if (_taskFactory != null)
            {
                return _taskFactory.StartNew(action);
            }

            try
            {
                action();
            }
            catch (Exception ex)
            {
                return ex.FromException<object>();
            }

            // The action overload returns a shared completed task; its boolean result has no
            // meaning to callers.
            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// Validates whether the component is currently frozen or not.
        /// </summary>
        protected void ValidateIsFrozen()
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException($"{this} has already frozen and can not be changed.");
            }
        }

        /// <summary>
        /// Validates whether the component is currently destroyed or not.
        /// </summary>
        protected void ValidateIsDestroyed()
        {
            if (IsDestroyed)
            {
                throw new InvalidOperationException($"{this} has already been destroyed.");
            }
        }

        /// <summary>
        /// Binds the component to its part instances. The binding happens only once.
        /// </summary>
        protected void BindParts()
        {
            // Initialize parts only once.
            if ((_state & State.PartsInitialized) == State.PartsInitialized)
            {
                return;
            }

            lock (_eventHandlerList)
            {
                // Initialize parts only once.
                if ((_state & State.PartsInitialized) != State.PartsInitialized)
                {
                    // The flag is set before subscribing and before OnBindParts, so if either
                    // throws, binding is never retried.
                    _state |= State.PartsInitialized;

                    TitlePart    .TitleChanged    += OnPartTitleChanged;

                    // Overrides run while the _eventHandlerList lock is held, so they must not
                    // block on another thread that needs that lock.
                    OnBindParts();
                }
            }
        }

        private IParentRegionControllerPart BindParentRegionControllerPart()
        {
            // Initialize parts only once.
            if ((_state & State.ParentRegionControllerPartSusbscirbed) == State.ParentRegionControllerPartSusbscirbed)
            {
                return ParentRegionControllerPart;
            }

            lock (_eventHandlerList)
            {
                // Initialize parts only once.
                if ((_state & State.ParentRegionControllerPartSusbscirbed) != State.ParentRegionControllerPartSusbscirbed)
                {
                    _state |= State.ParentRegionControllerPartSusbscirbed;

                    // The lambda is never removed, so the part keeps a reference to this component
                    // for as long as it lives.
                    ParentRegionControllerPart.RegionKeyChanged += (s, e) => OnRegionKeyChanged(e);
                }
            }

            return ParentRegionControllerPart;
        }

        private void OnPartTitleChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            OnTitleChanged(e);
        }
    }
}
