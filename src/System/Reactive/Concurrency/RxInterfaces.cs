/*
 * Internal interface and enum declarations for a reactive-extensions style library and an async
 * coordination library, spread across several namespaces. They cover scheduler capabilities for
 * long-running and periodic work, stopwatches, cancelable disposables, event-pattern sources,
 * producers, grouped and queryable observables, notification kinds, platform services such as
 * clocks, exception rethrowing and host lifecycle events, connectable observables, and an async
 * wait queue with task-completion notification. These are declarations only; implementations
 * supply all behavior.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Reactive.Disposables;
using System.Linq.Expressions;

namespace System.Reactive.Concurrency
{
    /// <summary>
    /// Pairs an absolute due time of type TAbsolute with Invoke, which runs the scheduled work.
    /// </summary>
    internal interface IScheduledItem<TAbsolute>
    {
        TAbsolute DueTime { get; }
        void Invoke();
    }
}
namespace System.Reactive.Concurrency
{
    internal interface ISchedulerLongRunning
    {
        /// <summary>
        /// The action receives the state and an ICancelable, so long-running work can check
        /// IsDisposed.
        /// </summary>
        IDisposable ScheduleLongRunning<TState>(TState state, Action<TState, ICancelable> action);
    }
}
namespace System.Reactive.Concurrency
{
    internal interface ISchedulerPeriodic
    {
        /// <summary>
        /// The action takes a state and returns a state, which lets periodic work carry a value
        /// from one run to the next.
        /// </summary>
        IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action);
    }
}
namespace System.Reactive.Concurrency
{
    internal interface IStopwatch
    {
        TimeSpan Elapsed { get; }
    }
}
namespace System.Reactive.Concurrency
{
    /// <summary>
    /// StartStopwatch returns an IStopwatch whose Elapsed reports a TimeSpan.
    /// </summary>
    internal interface IStopwatchProvider
    {
        IStopwatch StartStopwatch();
    }
}
namespace System.Reactive.Disposables
{
    internal interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }
}
namespace System.Reactive
{
    internal interface IEvaluatableObservable<T>
    {
        IObservable<T> Eval();
    }
}
namespace System.Reactive
{
    internal interface IEventPatternSource<TEventArgs>
        where TEventArgs : EventArgs
    {
        event EventHandler<TEventArgs> OnNext;
    }
}
namespace System.Reactive
{
    internal interface IEventPattern<out TSender, out TEventArgs>
        where TEventArgs : EventArgs
    {
        TSender Sender { get; }
        TEventArgs EventArgs { get; }
    }
}
namespace System.Reactive
{
    internal interface IEventSource<out T>
    {
        event Action<T> OnNext;
    }
}
namespace System.Reactive
{
    internal interface IProducer<out TSource> : IObservable<TSource>
    {
        /// <summary>
        /// SubscribeRaw adds an enableSafeguard flag beside the observer, alongside the plain
        /// Subscribe inherited from IObservable.
        /// </summary>
        IDisposable SubscribeRaw(IObserver<TSource> observer, bool enableSafeguard);
    }
}
namespace System.Reactive.Linq
{
    internal interface IGroupedObservable<out TKey, out TElement> : IObservable<TElement>
    {
        TKey Key { get; }
    }
}
namespace System.Reactive.Linq
{
    /// <summary>
    /// Queryable observable: the element type, an expression tree and the provider whose
    /// CreateQuery turns a further Expression into a typed IQbservable.
    /// </summary>
    internal interface IQbservable
    {
        Type ElementType { get; }
        Expression Expression { get; }
        IQbservableProvider Provider { get; }
    }
}
namespace System.Reactive.Linq
{
    internal interface IQbservableProvider
    {
        IQbservable<TResult> CreateQuery<TResult>(Expression expression);
    }
}
namespace System.Reactive.Linq
{
    internal interface IQueryServices
    {
        T Extend<T>(T baseImpl);
    }
}
namespace System.Reactive
{
    /// <summary>
    /// The three kinds correspond to the IObserver callbacks and take the default values 0, 1 and 2
    /// in the order listed.
    /// </summary>
    internal enum NotificationKind
    {
        OnNext,
        OnError,
        OnCompleted
    }
}
namespace System.Reactive.PlatformServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IExceptionServices
    {
        void Rethrow(Exception exception);
    }
}
namespace System.Reactive.PlatformServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IHostLifecycleNotifications
    {
        event EventHandler<HostSuspendingEventArgs> Suspending;
        event EventHandler<HostResumingEventArgs> Resuming;
    }
}
namespace System.Reactive.PlatformServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface INotifySystemClockChanged
    {
        event EventHandler<SystemClockChangedEventArgs> SystemClockChanged;
    }
}
namespace System.Reactive.PlatformServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IPlatformEnlightenmentProvider
    {
        /// <summary>
        /// GetService is limited to reference types and receives any extra arguments through
        /// params.
        /// </summary>
        T GetService<T>(params object[] args) where T : class;
    }
}
namespace System.Reactive.PlatformServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface ISystemClock
    {
        DateTimeOffset UtcNow { get; }
    }
}
namespace System.Reactive.Subjects
{
    internal interface IConnectableObservable<out T> : IObservable<T>
    {
        IDisposable Connect();
    }
}
namespace Nito.AsyncEx
{
    /// <summary>
    /// Enqueue hands back a task for a waiter, while Dequeue, DequeueAll, TryCancel and CancelAll
    /// each return an IDisposable.
    /// </summary>
    internal interface IAsyncWaitQueue<T>
    {
        bool IsEmpty { get; }
        Task<T> Enqueue();
        /// <summary>
        /// When the result argument is omitted it defaults to default(T), for example null for a
        /// reference type or 0 for int.
        /// </summary>
        IDisposable Dequeue(T result = default(T));
        IDisposable DequeueAll(T result = default(T));
        IDisposable TryCancel(Task task);
        IDisposable CancelAll();
    }
}
namespace Nito.AsyncEx
{
    /// <summary>
    /// Combines the non-generic INotifyTaskCompletion with INotifyPropertyChanged and adds the
    /// typed Task and its Result.
    /// </summary>
    internal interface INotifyTaskCompletion<TResult> : INotifyTaskCompletion, INotifyPropertyChanged
    {
        Task<TResult> Task { get; }
        TResult Result { get; }
    }
}
