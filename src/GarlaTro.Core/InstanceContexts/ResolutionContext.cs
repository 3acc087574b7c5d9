/*
 * Stores values per prerequisite for one context key. A value is either given directly through Add
 * or produced on first request by a factory through GetOrAdd or GetOrAddAsync. One lock guards the
 * dictionary, and each registration guards its own lazy creation, so a factory runs at most once
 * per registration. TryGet, GetOrAdd and GetOrAddAsync read the value after leaving the dictionary
 * lock. Clone copies the dictionary but shares the registration objects, so a computed value or a
 * pending factory is seen by both copies.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed partial class ResolutionContext : IResolutionContext
    {
        private readonly InstanceContextKey _contextKey;
        /// <summary>
        /// Created on the first Add or GetOrAdd call. While it is null, every lookup reports the
        /// value as absent.
        /// </summary>
        private Dictionary<BasePrerequisite, IRegistration> _registrations;
        private readonly object _sync = new object();

        public ResolutionContext(InstanceContextKey contextKey)
        {
            _contextKey = contextKey;
        }

        public InstanceContextKey ContextKey
        {
            get { return _contextKey; }
        }

        public void Add<T>(BasePrerequisite prerequisite, T value)
        {
            lock (_sync)
            {
                if (_registrations == null)
                {
                    _registrations = new Dictionary<BasePrerequisite, IRegistration>();
                }

                var existing = default(IRegistration<T>);

                // The same prerequisite may be added again only with an equal value under default
                // equality for T; a different value throws. Reading the existing value runs its
                // factory if it came from GetOrAdd and had not run yet, and that happens while
                // _sync is held.
                if (TryGetRegistration(prerequisite, out existing)
                    && !EqualityComparer<T>.Default.Equals(existing.GetValue(), value))
                {
                    throw new ArgumentOutOfRangeException($"The prerequisite {prerequisite} is already registered in the current resolution scope.");
                }

                // For an equal value the entry is replaced by a plain value registration, which
                // also turns a factory-based entry into a fixed value.
                _registrations[prerequisite] = new ValueRegistration<T>(value);
            }
        }

        public bool TryGet<T>(BasePrerequisite prerequisite, out T value)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            var registration = default(IRegistration<T>);

            lock (_sync)
            {
                if (!TryGetRegistration<T>(prerequisite, out registration))
                {
                    value = default(T);
                    return false;
                }
            }

            // Read outside the lock so a factory that is still running does not block other
            // callers of this context.
            value = registration.GetValue();
            return true;
        }

        public T GetOrAdd<T>(IFactory<T> factory, BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(factory, nameof(factory));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            var registration = default(IRegistration<T>);

            lock (_sync)
            {
                if (_registrations == null)
                {
                    _registrations = new Dictionary<BasePrerequisite, IRegistration>(capacity: 1);
                }

                // The first caller for a prerequisite stores an unstarted factory registration.
                // Later callers get that same registration, and the factory they pass is ignored.
                if (!TryGetRegistration(prerequisite, out registration))
                {
                    registration = new ValueFactoryRegistration<T>(factory);
                    _registrations.Add(prerequisite, registration);
                }
            }

            // Evaluated after releasing _sync. Concurrent callers wait on the registration's own
            // lock, so the factory runs once and every caller sees the same result or the same
            // failure.
            return registration.GetValue();
        }

        public Task<T> GetOrAddAsync<T>(IFactory<Task<T>> factory, BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(factory, nameof(factory));
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            var registration = default(IRegistration<T>);

            lock (_sync)
            {
                if (_registrations == null)
                {
                    _registrations = new Dictionary<BasePrerequisite, IRegistration>(capacity: 1);
                }

                if (!TryGetRegistration(prerequisite, out registration))
                {
                    registration = new ValueTaskFactoryRegistration<T>(factory);
                    _registrations.Add(prerequisite, registration);
                }
            }

            // Returns the task from the single factory call without awaiting it.
            return registration.GetValueAsync();
        }

        public IResolutionContext Clone()
        {
            var clone = new ResolutionContext(_contextKey);

            lock (_sync)
            {
                if (_registrations != null)
                {
                    clone._registrations = new Dictionary<BasePrerequisite, IRegistration>(_registrations);
                }
            }

            return clone;
        }

        /// <summary>
        /// The interface's Clone goes through the typed Clone, so both return the same kind of
        /// copy.
        /// </summary>
        IInstanceContext IInstanceContext.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Every caller holds _sync when calling this. The stored registration is cast to the
        /// requested T, so an entry registered under a different T makes the cast throw
        /// InvalidCastException rather than reporting absence.
        /// </summary>
        private bool TryGetRegistration<T>(BasePrerequisite prerequisite, out IRegistration<T> registration)
        {
            var untypedRegistration = default(IRegistration);
            
            if (_registrations != null && _registrations.TryGetValue(prerequisite, out untypedRegistration))
            {
                registration = (IRegistration<T>)untypedRegistration;
                return true;
            }

            registration = null;
            return false;
        }

        /// <summary>
        /// The untyped base lets registrations of different T share one dictionary.
        /// </summary>
        private interface IRegistration
        {
        }

        private interface IRegistration<T> : IRegistration
        {
            T GetValue();
            Task<T> GetValueAsync();
        }

        private sealed class ValueRegistration<T> : IRegistration<T>
        {
            private readonly T _value;

            public ValueRegistration(T value)
            {
                _value = value;
            }

            public T GetValue()
            {
                return _value;
            }

            public Task<T> GetValueAsync()
            {
                return _value.FromValue();
            }
        }

        private sealed class ValueFactoryRegistration<T> : IRegistration<T>
        {
            /// <summary>
            /// This delegate is cached once per T, and the factory travels as task state, so a
            /// registration needs no closure.
            /// </summary>
            private static readonly Func<object, T> ExecuteFunction = Execute;
            private readonly Task<T> _valueTask;

            public ValueFactoryRegistration(IFactory<T> factory)
            {
                // The task is created but not started; it starts only when a value is first
                // requested.
                _valueTask = new Task<T>(ExecuteFunction, factory);
            }

            public T GetValue()
            {
                lock (this)
                {
                    // Only a task still in the Created state is started, so the factory runs once.
                    // Later calls find RanToCompletion or Faulted and skip this step.
                    if (_valueTask.Status == TaskStatus.Created)
                    {
                        _valueTask.RunSynchronously();
                    }
                }

                // A faulted task is kept, so every later call rethrows the same failure wrapped in
                // an AggregateException.
                return _valueTask.Result;
            }

            public Task<T> GetValueAsync()
            {
                lock (this)
                {
                    if (_valueTask.Status == TaskStatus.Created)
                    {
                        _valueTask.RunSynchronously();
                    }
                }

                // The task has already run synchronously at this point, so callers receive a
                // finished task.
                return _valueTask;
            }

            private static T Execute(object state)
            {
                var factory = (IFactory<T>)state;

                return factory.Create();
            }
        }

        private class ValueTaskFactoryRegistration<T> : IRegistration<T>
        {
            private readonly IFactory<Task<T>> _factory;
            private Task<T> _valueTask;

            public ValueTaskFactoryRegistration(IFactory<Task<T>> factory)
            {
                _factory = factory;
            }

            public T GetValue()
            {
                var valueTask = default(Task<T>);

                lock (this)
                {
                    if (_valueTask == null)
                    {
                        // The factory is called once under this registration's lock. Only its
                        // returned task is stored, and that task may still be running.
                        _valueTask = _factory.Create();
                    }

                    valueTask = _valueTask;
                }

                // Blocks the calling thread until the stored task completes.
                return valueTask.Result;
            }

            public Task<T> GetValueAsync()
            {
                lock (this)
                {
                    if (_valueTask == null)
                    {
                        _valueTask = _factory.Create();
                    }

                    return _valueTask;
                }
            }
        }
    }
}
