/*
 * Bridges Plexus channels and Rx observables in both directions, and turns a stream of tasks into
 * one task. Piping an observable into a channel writes items one after another through WriteAsync,
 * each write bounded by an optional timeout. The channel-to-observable adapters run ConsumeAsync
 * inside Observable.Create and forward items, and optionally completion and errors, to the
 * observer.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Plexus.Channels;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	internal static class ObservableExtensions
	{
		/// <summary>
		/// Each item is written as its own task, started only after the previous write has
		/// finished, so writes keep their order. Appending Unit lets the task complete even when the
		/// source is empty. A sendTimeout of zero or less means no timeout.
		/// </summary>
		public static Task PipeAsync<T>(this IObservable<T> observable, IWritableChannel<T> writableChannel, CancellationToken cancellationToken = default,
			TimeSpan sendTimeout = default)
			=> observable
				.Select(arg => Observable.FromAsync(() => WriteAsync(writableChannel, arg, cancellationToken, sendTimeout)))
				.Concat()
				.Concat(Observable.Return(Unit.Default))
				.ToTask(cancellationToken);

		/// <summary>
		/// The linked source cancels on either the caller's token or the timeout. For example, with
		/// a sendTimeout of 5 seconds, a write still pending after 5 seconds is cancelled.
		/// Disposing the source after the write stops its timer.
		/// </summary>
		private static async Task WriteAsync<T>(IWritableChannel<T> channel, T arg, CancellationToken cancellationToken, TimeSpan sendTimeout)
		{
			using (var timeoutCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
			{
				if (sendTimeout > TimeSpan.Zero)
				{
					timeoutCancellation.CancelAfter(sendTimeout);
				}

				await channel.WriteAsync(arg, timeoutCancellation.Token).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Completion and termination are forwarded to the observer only when the matching flag is
		/// set. The returned task still reflects the outcome either way: it completes on completion
		/// and faults with the channel's exception on termination.
		/// </summary>
		public static Task PipeAsync<T>(this IReadableChannel<T> readableChannel, IObserver<T> observer, CancellationToken cancellationToken = default,
			bool sendCompete = false, bool sendException = false)
			=> readableChannel
				.ConsumeAsync(item => observer.OnNext(item), cancellationToken,
					complete: () =>
					{
						if (sendCompete)
							observer.OnCompleted();
						return TaskHelper.CompletedTask;
					},
					terminate: exception =>
					{
						if (sendException)
							observer.OnError(exception);
						return TaskHelper.FromException(exception);
					});

		/// <summary>
		/// Every subscription starts its own ConsumeAsync on the channel. When a flag is false, the
		/// matching callback is passed as null rather than as a no-op.
		/// </summary>
		public static IObservable<T> AsObservable<T>(this IReadableChannel<T> channel, CancellationToken cancellationToken = default, bool complete = false, bool terminate = false)
			=> Observable.Create<T>(async observer =>
			{
				await channel.ConsumeAsync(item => observer.OnNext(item),
						cancellationToken,
						complete: !complete ? (Func<Task>)null : () =>
						{
							observer.OnCompleted();
							return TaskHelper.CompletedTask;
						},
						terminate: !terminate ? (Func<Exception, Task>)null : (ex) =>
						{
							observer.OnError(ex);
							return TaskHelper.CompletedTask;
						})
					.ConfigureAwait(false);
			});

		/// <summary>
		/// Lets the caller decide, asynchronously, how completion and termination reach the
		/// observer. A null delegate is passed through as null.
		/// </summary>
		public static IObservable<T> AsObservable<T>(this IReadableChannel<T> channel, CancellationToken cancellationToken = default, Func<IObserver<T>, Task> complete = null,
			Func<IObserver<T>, Exception, Task> terminate = null)
			=> Observable.Create<T>(async observer =>
			{
				await channel.ConsumeAsync(item => observer.OnNext(item),
						cancellationToken,
						complete: complete == null ? (Func<Task>)null : () => complete(observer),
						terminate: terminate == null ? (Func<Exception, Task>)null : ex => terminate(observer, ex))
					.ConfigureAwait(false);
			});

		/// <summary>
		/// Synchronous counterpart of the overload above. Each supplied action is wrapped in a
		/// delegate that returns an already completed task.
		/// </summary>
		public static IObservable<T> AsObservable<T>(this IReadableChannel<T> channel, CancellationToken cancellationToken = default,
			Action<IObserver<T>> complete = null,
			Action<IObserver<T>, Exception> terminate = null)
			=> Observable.Create<T>(async observer =>
			{
				await channel.ConsumeAsync(item => observer.OnNext(item),
						cancellationToken,
						complete: complete == null ? (Func<Task>)null : () =>
						{
							complete(observer);
							return TaskHelper.CompletedTask;
						},
						terminate: terminate == null ? (Func<Exception, Task>)null : ex =>
						{
							terminate(observer, ex);
							return TaskHelper.CompletedTask;
						})
					.ConfigureAwait(false);
			});

		/// <summary>
		/// SelectMany subscribes to each task as it arrives, so the tasks are awaited concurrently
		/// rather than in order. The result completes once the source completes and all its tasks
		/// finish, and it faults if any task faults. The appended Unit keeps ToTask from failing
		/// when no task was produced.
		/// </summary>
		public static Task CombineTasks(this IObservable<Task> tasksObservable, CancellationToken cancellationToken = default)
			=> tasksObservable
				.SelectMany(task => task.ToObservable())
				.Concat(Observable.Return(Unit.Default))
				.ToTask(cancellationToken);
	}
}
