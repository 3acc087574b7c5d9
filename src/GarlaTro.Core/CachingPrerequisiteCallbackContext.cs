/*
 * A callback context that records value tasks and provider fault checks, reports itself faulted if
 * any recorded work faulted, and builds a combined failure exception. Callers feed it through
 * AddValueTask and AddProviderTask. Get answers from a recorded task when its result type matches
 * and otherwise falls back to the repository. GetFailureReasonAsync walks the same two collections
 * as IsFaulted and gathers the failing tasks in a nested builder. It then waits for all of them on
 * the background task factory before producing one exception. Both collections are created lazily
 * on the first add.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core
{
    internal sealed class CachingPrerequisiteCallbackContext : BasePrerequisiteCallbackContext
    {
        private readonly TaskFactory _backgroundTaskFactory;
        /// <summary>
        /// Keyed by prerequisite, so a second AddValueTask for the same prerequisite replaces the
        /// first entry; null until the first add.
        /// </summary>
        private Dictionary<BasePrerequisite, Task> _cache;
        private List<ProviderResult> _providers;

        public CachingPrerequisiteCallbackContext( IPrerequisiteRepository repository, IInstanceContextScope contextScope,
            TaskFactory backgroundTaskFactory )
            : base( repository, contextScope )
        {
            Guard.ArgumentIsNotNull( backgroundTaskFactory, "backgroundTaskFactory" );

            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public override bool IsPermitted
        {
            get { return true; }
        }

        public override bool IsSucceeded
        {
            get { return !IsFaulted; }
        }

        public override bool IsFaulted
        {
            get
            {
                // Reading a provider entry's IsFaulted waits on its Task<bool>, so this getter can
                // block until each provider check up to the first faulted one has finished.
                if ( _providers != null )
                {
                    foreach ( ProviderResult provider in _providers )
                    {
                        if ( provider.IsFaulted )
                        {
                            return true;
                        }
                    }
                }

                if ( _cache != null )
                {
                    foreach ( Task task in _cache.Values )
                    {
                        // Exception is non-null only for a faulted task, so canceled or
                        // still-running tasks do not count as faults here.
                        if ( task.Exception != null )
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public override Task<Exception> GetFailureReasonAsync()
        {
            var builder = new FailureReasonBuilder( this );

            if ( _providers != null )
            {
                foreach ( ProviderResult provider in _providers )
                {
                    if ( provider.IsFaulted )
                    {
                        // A faulted provider has no stored task carrying its exception, so the
                        // builder requests the prerequisite's values again to get tasks that carry
                        // it.
                        builder.Add( provider.Prerequisite );
                    }
                }
            }

            if ( _cache != null )
            {
                foreach ( Task task in _cache.Values )
                {
                    if ( task.Exception != null )
                    {
                        builder.Add( task );
                    }
                }
            }

            return builder.GetResultAsync();
        }

        public override T Get<T>( Prerequisite<T> prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );

            Task task;
            if ( _cache != null )
            {
                if ( _cache.TryGetValue( prerequisite, out task ) )
                {
                    // The recorded task may have a result type other than T; the as-cast then
                    // yields null and the repository is asked instead.
                    var typed = task as Task<T>;
                    if ( typed != null )
                    {
                        // Result blocks until the task completes and, if it faulted, throws an
                        // AggregateException wrapping the cause.
                        return typed.Result;
                    }
                }
            }

            return base.Get( prerequisite );
        }

        public void AddValueTask( BasePrerequisite prerequisite, Task task )
        {
            if ( _cache == null )
            {
                _cache = new Dictionary<BasePrerequisite, Task>();
            }

            _cache[ prerequisite ] = task;
        }

        public void AddProviderTask( BasePrerequisite prerequisite, Task<bool> isProviderFaultedTask )
        {
            if ( _providers == null )
            {
                _providers = new List<ProviderResult>();
            }

            _providers.Add( new ProviderResult( prerequisite, isProviderFaultedTask ) );
        }

        /// <summary>
        /// Pairs a prerequisite with the task that answers whether its provider faulted.
        /// </summary>
        private struct ProviderResult
        {
            private readonly BasePrerequisite _prerequisite;
            private readonly Task< bool > _isProviderFaultedTask;

            public ProviderResult( BasePrerequisite prerequisite, Task<bool> isProviderFaultedTask )
            {
                _prerequisite = prerequisite;
                _isProviderFaultedTask = isProviderFaultedTask;
            }

            public bool IsFaulted
            {
                // Blocks until the fault check has completed.
                get { return _isProviderFaultedTask.Result; }
            }

            public BasePrerequisite Prerequisite
            {
                get { return _prerequisite; }
            }
        }

        /// <summary>
        /// Collects failing tasks and, once all of them are complete, folds their exceptions into
        /// one.
        /// </summary>
        private sealed class FailureReasonBuilder : BasePrerequisiteVisitor
        {
            /// <summary>
            /// Shared result built from a null Exception, returned when nothing was collected.
            /// </summary>
            private static readonly Task<Exception> EmptyFailureReason =
                ( (Exception) null ).FromValue();

            private readonly List<Task> _failureTasks;
            private readonly TaskFactory _backgroundTaskFactory;
            private readonly BasePrerequisiteCallbackContext _context;

            public FailureReasonBuilder( CachingPrerequisiteCallbackContext context )
            {
                _context = context;
                _backgroundTaskFactory = context._backgroundTaskFactory;
                _failureTasks = new List<Task>();
            }

            public void Add( Task failureTask )
            {
                _failureTasks.Add( failureTask );
            }

            public void Add( BasePrerequisite prerequisite )
            {
                prerequisite.Accept( this );
            }

            public override void VisitLeave<TPrerequisite>( Prerequisite<TPrerequisite> prerequisite )
            {
                // Uses the base GetValueAsync, not the cache, so the value is fetched from the
                // repository under the default scope.
                Task<TPrerequisite> task = _context.GetValueAsync( prerequisite );
                Add( task );
            }

            public Task<Exception> GetResultAsync()
            {
                if ( _failureTasks.Count == 0 )
                {
                    return EmptyFailureReason;
                }

                // ExecuteSynchronously lets GetResult run on the thread that completes the last
                // task, where the scheduler allows it.
                return _backgroundTaskFactory.ContinueWhenAll<Exception>(
                    _failureTasks.ToArray(),
                    GetResult,
                    TaskContinuationOptions.ExecuteSynchronously );
            }

            private static Exception GetResult( Task[] tasks )
            {
                // Example: one task faulted with an InvalidOperationException yields that
                // exception itself. Two faulted tasks yield an AggregateException holding two
                // entries, each unwrapped the same way.
                if ( tasks.Length == 1 )
                {
                    return GetTaskException( tasks[ 0 ] );
                }

                var exceptions = new Exception[ tasks.Length ];
                for ( int index = 0; index < tasks.Length; index++ )
                {
                    exceptions[ index ] = GetTaskException( tasks[ index ] );
                }

                return new AggregateException( exceptions );
            }

            private static Exception GetTaskException( Task task )
            {
                // Flatten merges nested AggregateExceptions, so a single underlying cause can be
                // returned bare; with several causes the flattened aggregate itself is returned.
                AggregateException exception = task.Exception.Flatten();

                if ( exception.InnerExceptions.Count != 1 )
                {
                    return exception;
                }

                return exception.InnerException;
            }
        }
    }
}
