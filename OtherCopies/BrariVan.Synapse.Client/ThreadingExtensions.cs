/*
 * Task helpers: cached completed Boolean tasks, completed or faulted tasks made from a value or an
 * exception, and ContinueWith variants that take their token, options and scheduler from a
 * TaskFactory. It also moves a finished task's outcome into a TaskCompletionSource, unwraps nested
 * tasks on a chosen scheduler, and provides a timer-based Delay. Both Unwrap methods are built on
 * the copy helpers. Delay hands back the shared TrueTask for a zero wait.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	internal static class ThreadingExtensions
	{
		/// <summary>
		/// Both tasks are completed once here and then shared, so callers needing an
		/// already-finished Boolean result do not allocate a new task each time.
		/// </summary>
		static ThreadingExtensions()
		{
			var trueTaskSource = new TaskCompletionSource<bool>();
			trueTaskSource.SetResult(result: true);
			TrueTask = trueTaskSource.Task;

			var falseTaskSource = new TaskCompletionSource<bool>();
			falseTaskSource.SetResult(result: false);
			FalseTask = falseTaskSource.Task;
		}

		public static readonly Task<bool> TrueTask;

		public static readonly Task<bool> FalseTask;

		public static Task<T> FromValue<T>(
			[NotNull] T value)
		{
			// For a non-nullable value type T this comparison is always false, so only null
			// references or empty nullables are rejected.
			if (value == null) throw new ArgumentNullException("value");

			var taskCompletionSource = new TaskCompletionSource<T>();
			taskCompletionSource.SetResult(value);
			return taskCompletionSource.Task;
		}

		public static Task<T> FromException<T>(
			[NotNull] Exception exception)
		{
			if (exception == null) throw new ArgumentNullException("exception");

			var taskCompletionSource = new TaskCompletionSource<T>();
			taskCompletionSource.SetException(exception);
			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Unlike plain Task.ContinueWith(action), this takes the cancellation token, continuation
		/// options and scheduler from the given factory, so continuations chained with one factory
		/// share those settings.
		/// </summary>
		public static Task ContinueWith(
			[NotNull] this Task parentTask,
			[NotNull] Action<Task> action,
			[NotNull] TaskFactory factory)
		{
			if (parentTask == null) throw new ArgumentNullException("parentTask");
			if (action == null) throw new ArgumentNullException("action");
			if (factory == null) throw new ArgumentNullException("factory");

			return parentTask.ContinueWith(
				action,
				factory.CancellationToken,
				factory.ContinuationOptions,
				factory.Scheduler);
		}

		public static Task ContinueWith<T>(
			[NotNull] this Task<T> parentTask,
			[NotNull] Action<Task<T>> action,
			[NotNull] TaskFactory factory)
		{
			if (parentTask == null) throw new ArgumentNullException("parentTask");
			if (action == null) throw new ArgumentNullException("action");
			if (factory == null) throw new ArgumentNullException("factory");

			return parentTask.ContinueWith(
				action,
				factory.CancellationToken,
				factory.ContinuationOptions,
				factory.Scheduler);
		}

		public static Task<T2> ContinueWith<T1, T2>(
			[NotNull] this Task<T1> parentTask,
			[NotNull] Func<Task<T1>, T2> func,
			[NotNull] TaskFactory factory)
		{
			if (parentTask == null) throw new ArgumentNullException("parentTask");
			if (func == null) throw new ArgumentNullException("func");
			if (factory == null) throw new ArgumentNullException("factory");

			return parentTask.ContinueWith(
				func,
				factory.CancellationToken,
				factory.ContinuationOptions,
				factory.Scheduler);
		}

		/// <summary>
		/// NotOnFaulted and NotOnCanceled leave only successful completion; if the parent faults or
		/// is cancelled, the action is skipped and the returned task ends up cancelled. The
		/// factory's own options are OR-ed in alongside.
		/// </summary>
		public static Task ContinueWhenCompleted<T>(
			[NotNull] this Task<T> parentTask,
			[NotNull] Action<Task<T>> action,
			[NotNull] TaskFactory factory)
		{
			if (parentTask == null) throw new ArgumentNullException("parentTask");
			if (action == null) throw new ArgumentNullException("action");
			if (factory == null) throw new ArgumentNullException("factory");

			return parentTask.ContinueWith(
				action,
				factory.CancellationToken,
				TaskContinuationOptions.NotOnFaulted |
					TaskContinuationOptions.NotOnCanceled |
					factory.ContinuationOptions,
				factory.Scheduler);
		}

		/// <summary>
		/// The mirror of ContinueWhenCompleted: the action runs only when the parent faulted, and a
		/// parent that succeeds or is cancelled leaves the returned task cancelled without running
		/// it.
		/// </summary>
		public static Task ContinueWhenFaulted(
			[NotNull] this Task parentTask,
			[NotNull] Action<Task> action,
			[NotNull] TaskFactory factory)
		{
			if (parentTask == null) throw new ArgumentNullException("parentTask");
			if (action == null) throw new ArgumentNullException("action");
			if (factory == null) throw new ArgumentNullException("factory");

			return parentTask.ContinueWith(
				action,
				factory.CancellationToken,
				TaskContinuationOptions.NotOnRanToCompletion |
					TaskContinuationOptions.NotOnCanceled |
					factory.ContinuationOptions,
				factory.Scheduler);
		}

		/// <summary>
		/// Reports default(TResult) on success, e.g. null for a reference type or 0 for int.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(
			[NotNull] this Task task,
			[NotNull] TaskCompletionSource<TResult> taskCompletionSource)
		{
			if (task == null) throw new ArgumentNullException("task");
			if (taskCompletionSource == null)
				throw new ArgumentNullException("taskCompletionSource");

			task.CopyToTaskCompletionSource(taskCompletionSource, default(TResult));
		}

		/// <summary>
		/// The task should already have finished: one still running is neither cancelled nor
		/// faulted, so the source would be completed at once with defaultResult. Each Set call
		/// throws if the source was already completed.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(
			[NotNull] this Task task,
			[NotNull] TaskCompletionSource<TResult> taskCompletionSource,
			TResult defaultResult)
		{
			if (task == null) throw new ArgumentNullException("task");
			if (taskCompletionSource == null)
				throw new ArgumentNullException("taskCompletionSource");

			// InnerExceptions is passed rather than the AggregateException, so the target task's
			// Exception wraps the original errors instead of a nested aggregate.
			if (task.IsCanceled)
				taskCompletionSource.SetCanceled();
			else if (task.IsFaulted)
				taskCompletionSource.SetException(task.Exception.InnerExceptions);
			else
				taskCompletionSource.SetResult(defaultResult);
		}

		/// <summary>
		/// Uses the same outcome mapping, but success copies task.Result; on an unfinished task,
		/// reading Result blocks until it completes.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(
			[NotNull] this Task<TResult> task,
			[NotNull] TaskCompletionSource<TResult> taskCompletionSource)
		{
			if (task == null) throw new ArgumentNullException("task");
			if (taskCompletionSource == null)
				throw new ArgumentNullException("taskCompletionSource");

			if (task.IsCanceled)
				taskCompletionSource.SetCanceled();
			else if (task.IsFaulted)
				taskCompletionSource.SetException(task.Exception.InnerExceptions);
			else
				taskCompletionSource.SetResult(task.Result);
		}

		/// <summary>
		/// Returns a task that finishes like the inner task once the outer one has produced it; the
		/// object-typed source goes through the non-generic copy overload, so success reports null.
		/// </summary>
		public static Task Unwrap(
			[NotNull] this Task<Task> task,
			[NotNull] TaskScheduler scheduler)
		{
			if (task == null) throw new ArgumentNullException("task");
			if (scheduler == null) throw new ArgumentNullException("scheduler");

			var taskCompletionSource = new TaskCompletionSource<object>();
			task.ContinueWith(
				(outerTask) =>
				{
					// The cast to Task selects the non-generic copy overload, because the outer
					// task's result type does not match the source's. A failed or cancelled outer
					// task yields no inner task, so its outcome is passed on directly.
					if (outerTask.IsCanceled || outerTask.IsFaulted)
						((Task)outerTask).CopyToTaskCompletionSource(taskCompletionSource);
					else
					{
						// ExecuteSynchronously lets the copy run on the thread that completes the
						// inner task, where the scheduler allows it.
						outerTask
							.Result
							.ContinueWith(
								(innerTask) =>
									innerTask.CopyToTaskCompletionSource(taskCompletionSource),
								CancellationToken.None,
								TaskContinuationOptions.ExecuteSynchronously,
								scheduler);
					}
				},
				CancellationToken.None,
				TaskContinuationOptions.ExecuteSynchronously,
				scheduler);

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Does the same two-stage wait, but the inner task is a Task&lt;TResult&gt;, so its result
		/// is copied through unchanged.
		/// </summary>
		public static Task<TResult> Unwrap<TResult>(
			[NotNull] this Task<Task<TResult>> task,
			[NotNull] TaskScheduler scheduler)
		{
			if (task == null) throw new ArgumentNullException("task");
			if (scheduler == null) throw new ArgumentNullException("scheduler");

			var taskCompletionSource = new TaskCompletionSource<TResult>();
			task.ContinueWith(
				(outerTask) =>
				{
					if (outerTask.IsCanceled || outerTask.IsFaulted)
						((Task)outerTask).CopyToTaskCompletionSource(taskCompletionSource);
					else
					{
						outerTask
							.Result
							.ContinueWith(
								(innerTask) =>
									innerTask.CopyToTaskCompletionSource(taskCompletionSource),
								CancellationToken.None,
								TaskContinuationOptions.ExecuteSynchronously,
								scheduler);
					}
				},
				CancellationToken.None,
				TaskContinuationOptions.ExecuteSynchronously,
				scheduler);

			return taskCompletionSource.Task;
		}

		public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
		{
			// The cast truncates toward zero, e.g. 1.9 ms becomes 1, before the range check; a
			// negative span is rejected here.
			var dueTime = (long)delay.TotalMilliseconds;
			if ((dueTime < 0) || (dueTime > int.MaxValue))
				throw new ArgumentOutOfRangeException(
					"dueTime",
					"The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");

			return Delay((int)dueTime, cancellationToken);
		}

		public static Task Delay(TimeSpan delay)
		{
			return Delay(delay, CancellationToken.None);
		}

		public static Task Delay(int delay)
		{
			return Delay(delay, CancellationToken.None);
		}

		/// <summary>
		/// A token that is already cancelled returns a cancelled task. A delay of zero returns
		/// TrueTask at once.
		/// </summary>
		public static Task Delay(int milliseconds, CancellationToken cancellationToken)
		{
			if (milliseconds < 0 || milliseconds > int.MaxValue)
				throw new ArgumentOutOfRangeException(
					"dueTime",
					"The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");

			if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<bool>(cancellationToken);
			if (milliseconds == 0) return TrueTask;

			// The Timer(callback) constructor starts with an infinite due time and passes the
			// timer itself as state, so nothing fires until Change below and the callback can
			// dispose the timer it receives.
			var tcs = new TaskCompletionSource<bool>();
			var token = new CancellationTokenRegistration();
			var timer = new Timer(self =>
			{
				// token is captured by the closure, so this disposes the registration assigned
				// below; if the caller's token cannot be cancelled, it is still a default
				// registration, whose Dispose does nothing.
				token.Dispose();
				((Timer)self).Dispose();
				tcs.TrySetResult(true);
			});
			// Registration happens before the timer is started, so the timer callback sees the
			// assigned registration.
			if (cancellationToken.CanBeCanceled)
				token = cancellationToken.Register(() =>
				{
					timer.Dispose();
					// TrySet rather than Set: if the timer and the cancellation race, whichever
					// completes the source first wins and the other call does nothing.
					tcs.TrySetCanceled();
				});
			// A period of -1 (Timeout.Infinite) makes the timer fire once.
			timer.Change(milliseconds, -1);
			return tcs.Task;
		}
	}
}
