#region Using Directives

using System;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

#endregion

namespace BrariVan.Synapse.Client
{
	internal static class ThreadingExtensions
	{
		#region Fields

		/// <summary>
		/// Shared already-completed tasks, created once so callers can return a finished result
		/// without allocating a new task each time.
		/// </summary>
		public static readonly Task<bool> TrueTask;
		public static readonly Task<bool> FalseTask;

		#endregion

		#region Constructors

		/// <summary>
		/// Each task is completed here before it is published, so readers of TrueTask and FalseTask
		/// never see a pending task.
		/// </summary>
		static ThreadingExtensions()
		{
			TaskCompletionSource<bool> vTrueCompletionSource = new TaskCompletionSource<bool>();
			vTrueCompletionSource.SetResult(true);
			TrueTask = vTrueCompletionSource.Task;

			TaskCompletionSource<bool> vFalseCompletionSource = new TaskCompletionSource<bool>();
			vFalseCompletionSource.SetResult(false);
			FalseTask = vFalseCompletionSource.Task;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns a task that has already succeeded with the given value. A null value is
		/// rejected, so this cannot be used to produce a task whose result is null.
		/// </summary>
		public static Task<T> FromValue<T>(T value)
		{
			#region Encapsulated Behaviors

			if (value == null) { throw new System.ArgumentNullException("value", "[NullGuard] value is null."); }

			#endregion

			TaskCompletionSource<T> taskCompletionSource = new TaskCompletionSource<T>();
			taskCompletionSource.SetResult(value);
			return taskCompletionSource.Task ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.ThreadingExtensions::FromValue(T)' is null.");
		}

		/// <summary>
		/// Returns a task that is already faulted with the given exception, so the exception
		/// surfaces to whoever awaits it or reads its Result.
		/// </summary>
		public static Task<T> FromException<T>(Exception exception)
		{
			#region Encapsulated Behaviors

			if (exception == null) { throw new System.ArgumentNullException("exception", "[NullGuard] exception is null."); }

			#endregion

			TaskCompletionSource<T> taskCompletionSource = new TaskCompletionSource<T>();
			taskCompletionSource.SetException(exception);
			return taskCompletionSource.Task ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.ThreadingExtensions::FromException(System.Exception)' is null.");
		}

		/// <summary>
		/// The continuation takes its cancellation token, continuation options and scheduler from
		/// the factory, so callers can fix all three in one place.
		/// </summary>
		public static Task ContinueWith(this Task parentTask, Action<Task> action, TaskFactory factory)
		{
			#region Encapsulated Behaviors

			if (parentTask == null) { throw new System.ArgumentNullException("parentTask", "[NullGuard] parentTask is null."); }
			if (action == null) { throw new System.ArgumentNullException("action", "[NullGuard] action is null."); }
			if (factory == null) { throw new System.ArgumentNullException("factory", "[NullGuard] factory is null."); }

			#endregion

			return parentTask.ContinueWith(action, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::ContinueWith(System.Threading.Tasks.Task,System.Action`1<System.Threading.Tasks.Task>,System.Threading.Tasks.TaskFactory)' is null.");
		}

		public static Task ContinueWith<T>(this Task<T> parentTask, Action<Task<T>> action, TaskFactory factory)
		{
			#region Encapsulated Behaviors

			if (parentTask == null) { throw new System.ArgumentNullException("parentTask", "[NullGuard] parentTask is null."); }
			if (action == null) { throw new System.ArgumentNullException("action", "[NullGuard] action is null."); }
			if (factory == null) { throw new System.ArgumentNullException("factory", "[NullGuard] factory is null."); }

			#endregion

			return parentTask.ContinueWith(action, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::ContinueWith(System.Threading.Tasks.Task`1<T>,System.Action`1<System.Threading.Tasks.Task`1<T>>,System.Threading.Tasks.TaskFactory)' is null.");
		}

		/// <summary>
		/// Same as the other overloads, but the continuation's return value becomes the result of
		/// the returned task.
		/// </summary>
		public static Task<T2> ContinueWith<T1, T2>(this Task<T1> parentTask, Func<Task<T1>, T2> func, TaskFactory factory)
		{
			#region Encapsulated Behaviors

			if (parentTask == null) { throw new System.ArgumentNullException("parentTask", "[NullGuard] parentTask is null."); }
			if (func == null) { throw new System.ArgumentNullException("func", "[NullGuard] func is null."); }
			if (factory == null) { throw new System.ArgumentNullException("factory", "[NullGuard] factory is null."); }

			#endregion

			return parentTask.ContinueWith(func, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T2> BrariVan.Synapse.Client.ThreadingExtensions::ContinueWith(System.Threading.Tasks.Task`1<T1>,System.Func`2<System.Threading.Tasks.Task`1<T1>,T2>,System.Threading.Tasks.TaskFactory)' is null.");
		}

		public static Task ContinueWhenCompleted<T>(this Task<T> parentTask, Action<Task<T>> action, TaskFactory factory)
		{
			#region Encapsulated Behaviors

			if (parentTask == null) { throw new System.ArgumentNullException("parentTask", "[NullGuard] parentTask is null."); }
			if (action == null) { throw new System.ArgumentNullException("action", "[NullGuard] action is null."); }
			if (factory == null) { throw new System.ArgumentNullException("factory", "[NullGuard] factory is null."); }

			#endregion

			// The factory's options are combined with NotOnFaulted and NotOnCanceled, so the
			// action runs only when the parent completes successfully. If the parent fails or is
			// cancelled, the returned task is cancelled instead.
			return parentTask.ContinueWith(action, factory.CancellationToken, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | factory.ContinuationOptions, factory.Scheduler) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::ContinueWhenCompleted(System.Threading.Tasks.Task`1<T>,System.Action`1<System.Threading.Tasks.Task`1<T>>,System.Threading.Tasks.TaskFactory)' is null.");
		}

		public static Task ContinueWhenFaulted(this Task parentTask, Action<Task> action, TaskFactory factory)
		{
			#region Encapsulated Behaviors

			if (parentTask == null) { throw new System.ArgumentNullException("parentTask", "[NullGuard] parentTask is null."); }
			if (action == null) { throw new System.ArgumentNullException("action", "[NullGuard] action is null."); }
			if (factory == null) { throw new System.ArgumentNullException("factory", "[NullGuard] factory is null."); }

			#endregion

			// OnlyOnFaulted is combined with the factory's options, so the action runs only when
			// the parent faults. Any other outcome cancels the returned continuation.
			return parentTask.ContinueWith(action, factory.CancellationToken, TaskContinuationOptions.OnlyOnFaulted | factory.ContinuationOptions, factory.Scheduler) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::ContinueWhenFaulted(System.Threading.Tasks.Task,System.Action`1<System.Threading.Tasks.Task>,System.Threading.Tasks.TaskFactory)' is null.");
		}

		/// <summary>
		/// Copies the task's outcome into the source. On success the source receives
		/// default(TResult), because a non-generic task has no result to pass on.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource)
		{
			#region Encapsulated Behaviors

			if (task == null) { throw new System.ArgumentNullException("task", "[NullGuard] task is null."); }
			if (taskCompletionSource == null) { throw new System.ArgumentNullException("taskCompletionSource", "[NullGuard] taskCompletionSource is null."); }

			#endregion

			task.CopyToTaskCompletionSource(taskCompletionSource, default(TResult));
		}

		/// <summary>
		/// The check order matters: cancellation wins, then fault, then success. Each path sets the
		/// source exactly once, so the source must not already be completed when this is called.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource, TResult defaultResult)
		{
			#region Encapsulated Behaviors

			if (task == null) { throw new System.ArgumentNullException("task", "[NullGuard] task is null."); }
			if (taskCompletionSource == null) { throw new System.ArgumentNullException("taskCompletionSource", "[NullGuard] taskCompletionSource is null."); }

			#endregion

			if (task.IsCanceled)
			{
				taskCompletionSource.SetCanceled();
			}
			else if (task.IsFaulted)
			{
				// Passing InnerExceptions rather than the AggregateException itself keeps the
				// original exceptions, so the source does not wrap them a second time.
				taskCompletionSource.SetException(task.Exception.InnerExceptions);
			}
			else
			{
				taskCompletionSource.SetResult(defaultResult);
			}
		}

		/// <summary>
		/// The generic form carries the real Result through on success. Reading Result here cannot
		/// block, because the task is neither cancelled nor faulted by this point.
		/// </summary>
		public static void CopyToTaskCompletionSource<TResult>(this Task<TResult> task, TaskCompletionSource<TResult> taskCompletionSource)
		{
			#region Encapsulated Behaviors

			if (task == null) { throw new System.ArgumentNullException("task", "[NullGuard] task is null."); }
			if (taskCompletionSource == null) { throw new System.ArgumentNullException("taskCompletionSource", "[NullGuard] taskCompletionSource is null."); }

			#endregion

			if (task.IsCanceled)
			{
				taskCompletionSource.SetCanceled();
			}
			else if (task.IsFaulted)
			{
				taskCompletionSource.SetException(task.Exception.InnerExceptions);
			}
			else
			{
				taskCompletionSource.SetResult(task.Result);
			}
		}

		#region Unwrap

		/// <summary>
		///     Unwraps a Task that has a Task as its result type.
		/// </summary>
		/// <param name="task">The task to unwrap.</param>
		/// <param name="scheduler">The scheduler on which to attempt to run the handling code.</param>
		/// <returns>A Task that represents the operation of the supplied Task.</returns>
		/// <remarks>
		///     If this operation fails with an exception, ensure that you observe that exception on the returned task.
		/// </remarks>
		[NotNull]
		public static Task Unwrap([NotNull] this Task<Task> task, [NotNull] TaskScheduler scheduler)
		{
			#region Encapsulated Behaviors

			if (task == null) { throw new System.ArgumentNullException("task", "[NullGuard] task is null."); }
			if (scheduler == null) { throw new System.ArgumentNullException("scheduler", "[NullGuard] scheduler is null."); }

			#endregion

			// The source is typed as object because the non-generic CopyToTaskCompletionSource
			// fills it with default(object) when the inner task succeeds.
			TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
			task.ContinueWith(outerTask =>
			{
				// A cancelled or faulted outer task has no inner task to wait on, so its outcome
				// is copied directly.
				if (outerTask.IsCanceled || outerTask.IsFaulted)
				{
					outerTask.CopyToTaskCompletionSource(taskCompletionSource);
				}
				else
				{
					// Only the inner task's completion settles the returned task. If the outer
					// task's Result is null, this line throws inside the continuation and the
					// returned task never completes.
					outerTask.Result.ContinueWith(innerTask => innerTask.CopyToTaskCompletionSource(taskCompletionSource), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
				}
			}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);

			return taskCompletionSource.Task ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Unwrap(System.Threading.Tasks.Task`1<System.Threading.Tasks.Task>,System.Threading.Tasks.TaskScheduler)' is null.");
		}

		/// <summary>
		///     Unwraps a Task that has a Task as its result type.
		/// </summary>
		/// <typeparam name="TResult">The inner type of the task.</typeparam>
		/// <param name="task">The task to unwrap.</param>
		/// <param name="scheduler">The scheduler on which to attempt to run the handling code.</param>
		/// <returns>A Task that represents the operation of the supplied Task.</returns>
		/// <remarks>
		///     If this operation fails with an exception, ensure that you observe that exception on the returned task.
		/// </remarks>
		[NotNull]
		public static Task<TResult> Unwrap<TResult>([NotNull] this Task<Task<TResult>> task, [NotNull] TaskScheduler scheduler)
		{
			#region Encapsulated Behaviors

			if (task == null) { throw new System.ArgumentNullException("task", "[NullGuard] task is null."); }
			if (scheduler == null) { throw new System.ArgumentNullException("scheduler", "[NullGuard] scheduler is null."); }

			#endregion

			// Same flow as the non-generic Unwrap, except the inner task's Result is forwarded to
			// the returned task.
			TaskCompletionSource<TResult> taskCompletionSource = new TaskCompletionSource<TResult>();
			task.ContinueWith(outerTask =>
			{
				if (outerTask.IsCanceled || outerTask.IsFaulted)
				{
					outerTask.CopyToTaskCompletionSource(taskCompletionSource);
				}
				else
				{
					outerTask.Result.ContinueWith(innerTask => innerTask.CopyToTaskCompletionSource(taskCompletionSource), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
				}
			}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);

			return taskCompletionSource.Task ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<TResult> BrariVan.Synapse.Client.ThreadingExtensions::Unwrap(System.Threading.Tasks.Task`1<System.Threading.Tasks.Task`1<TResult>>,System.Threading.Tasks.TaskScheduler)' is null.");
		}

		#endregion

		#region System.Threading.Timer.Delay Implementation

		#region TimeSpan

		/// <summary>
		///     creates a task that completes after a time delay
		/// </summary>
		/// <param name="delay">The time span to wait before completing the returned task, or TimeSpan.FromMilliseconds(-1) to wait indefinitely.</param>
		/// <param name="cancellationToken">The cancellation token used to cancel the delay.</param>
		/// <returns>A Task that is completed after the specified time delay.</returns>
		public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
		{
			// The cast truncates fractional milliseconds, so 1.9 ms becomes a 1 ms delay. A value
			// of -1 ms means wait indefinitely.
			long totalMilliseconds = (long)delay.TotalMilliseconds;
			if (totalMilliseconds < -1 || totalMilliseconds > int.MaxValue)
			{
				// The parameter name reported here is dueTime, not delay, matching the message
				// that Timer would give.
				throw new ArgumentOutOfRangeException("dueTime", "The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");
			}

			return
				Delay((int)totalMilliseconds, cancellationToken) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.TimeSpan,System.Threading.CancellationToken)' is null.");
		}

		/// <summary>
		///     creates a task that completes after a time delay
		/// </summary>
		/// <param name="delay">The time span to wait before completing the returned task, or TimeSpan.FromMilliseconds(-1) to wait indefinitely.</param>
		/// <returns>A Task that is completed after the specified time delay.</returns>
		public static Task Delay(TimeSpan delay)
		{
			return Delay(delay, CancellationToken.None) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.TimeSpan)' is null.");
		}

		#endregion

		/// <summary>
		///     creates a task that completes after a time delay.
		/// </summary>
		/// <param name="delay">The time delay (in milliseconds) before completing the returned task, or Timeout.Infinite to wait indefinitely</param>
		/// <returns>A task that is completed after the specific number of milliseconds</returns>
		public static Task Delay(int delay)
		{
			return Delay(delay, CancellationToken.None) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.Int32)' is null.");
		}

		/// <summary>
		///     creates a task that completes after a time delay.
		/// </summary>
		/// <param name="milliseconds">The time delay (in milliseconds) before completing the returned task, or Timeout.Infinite to wait indefinitely</param>
		/// <param name="cancellationToken">A cancellation token that may be used to cancel the task before the time delay has expired.</param>
		/// <returns>A task that is completed after the specific number of milliseconds</returns>
		public static Task Delay(int milliseconds, CancellationToken cancellationToken)
		{
			// An int can never exceed int.MaxValue, so only the lower bound of -1 can actually
			// reject a value here.
			if (milliseconds < -1 || milliseconds > int.MaxValue)
			{
				throw new ArgumentOutOfRangeException("dueTime", "The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");
			}

			// An already-cancelled token returns a cancelled task straight away, so callers see
			// cancellation rather than success.
			if (cancellationToken.IsCancellationRequested)
			{
				// task is already cancelled, so no reason to wait
				return Task.FromCanceled<bool>(cancellationToken) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.Int32,System.Threading.CancellationToken)' is null.");
			}

			// A zero delay returns the completed TrueTask without creating a timer.
			if (milliseconds == 0)
			{
				// the timeout is zero - go immediately without setting up anything and say we didn't time out
				return TrueTask ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.Int32,System.Threading.CancellationToken)' is null.");
			}

			TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
			// Declared before the timer so the timer callback can dispose the registration. If the
			// token cannot be cancelled, the registration stays default and disposing it does
			// nothing.
			CancellationTokenRegistration token = default(CancellationTokenRegistration);
			// The timer is created without a due time, so it cannot fire before the cancellation
			// registration below is in place.
			Timer timer = new Timer(self =>
			{
				// When the timer fires, it releases the cancellation registration and the timer
				// itself. TrySetResult is used because cancellation may already have completed the
				// task.
				token.Dispose();
				((Timer)self).Dispose();
				source.TrySetResult(true);
			});

			if (cancellationToken.CanBeCanceled)
			{
				// If the token is cancelled first, the timer is stopped and the task becomes
				// cancelled. Whichever happens first wins, because both paths use TrySet.
				token = cancellationToken.Register(() =>
				{
					timer.Dispose();
					source.TrySetCanceled();
				});
			}

			// The timer is started only now, as a one-shot: a period of -1 means it never repeats.
			// A value of -1 for the delay means it never fires.
			timer.Change(milliseconds, -1);
			return source.Task ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ThreadingExtensions::Delay(System.Int32,System.Threading.CancellationToken)' is null.");
		}

		#endregion

		#endregion
	}
}
