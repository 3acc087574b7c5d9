using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal {
	/// <summary>
	/// Runs delegates on a named CEF thread and turns the result, an exception or a start timeout
	/// into a Task.
	/// </summary>
	internal static class ChromiumTask {
		private static readonly ILog Log = LogManager.GetLogger(typeof(ChromiumTask));

		/// <summary>
		/// A posted task that has not begun running within this span is canceled, and the caller
		/// gets a TimeoutException.
		/// </summary>
		private static readonly TimeSpan PostTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// Shared counter for log correlation, only advanced through Interlocked, so concurrent
		/// posts get distinct ids.
		/// </summary>
		private static long _taskId;

		/// <summary>
		/// Only synchronously invokes action.
		///
		/// In case of current thread is equal to target thread - the action will be invoked synchronously on the calling thread.
		/// In case of current thread is not equal to target thread - the action will be posted to the target thread and invoked there.
		///
		/// If the target thread does not start the action execution in PostTimeout (which is statically set to one minute) the TimeoutException will be thrown.
		/// If the action throws the exeption during the execution that exception will be rethrown.
		/// </summary>
		public static async Task Run(CefThreadId threadId, string taskName, Action action) {
			// Wrapped as a Func so the generic path handles inline running, posting, timeout and
			// exception flow in one place.
			await Run(threadId, taskName, () => {
				action();
				return true;
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// The same as other Run methods except that this one always posts the action to the target thread.
		/// Use this method if you do not need an action effect immediately.
		///
		/// If the target thread does not start the action execution in PostTimeout (which is statically set to one minute) the TimeoutException will be thrown.
		/// If the action throws the exeption during the execution that exception will be rethrown.
		/// </summary>
		public static async Task Schedule(CefThreadId threadId, string taskName, Action action) {
			await Schedule(threadId, taskName, () => {
				action();
				return true;
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Only synchronously invokes func and returns it's result.
		///
		/// In case of current thread is equal to target thread - the func will be invoked synchronously on the calling thread.
		/// In case of current thread is not equal to target thread - the func will be posted to the target thread and invoked there.
		///
		/// If the target thread does not start the action execution in PostTimeout (which is statically set to one minute) the TimeoutException will be thrown.
		/// If the action throws the exeption during the execution that exception will be rethrown.
		/// </summary>
		public static async Task<T> Run<T>(CefThreadId threadId, string taskName, Func<T> func) {
			// Running inline avoids posting to the thread we are already on and awaiting a task
			// that needs that same thread to run.
			if (CefRuntime.CurrentlyOn(threadId)) {
				Log.TraceFormat("We are currently on thread '{0}'. Running action without posting...", threadId);
				return func();
			} else {
				return await Schedule(threadId, taskName, func).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The same as other Run methods except that this one always posts the func to the target thread and returns its result.
		/// Use this method if you do not need an action result immediately.
		///
		/// If the target thread does not start the func execution in PostTimeout (which is statically set to one minute) the TimeoutException will be thrown.
		/// If the action throws the exeption during the execution that exception will be rethrown.
		/// </summary>
		public static async Task<T> Schedule<T>(CefThreadId threadId, string taskName, Func<T> func) {
			// Ids start at 1 and increase per process; they only label log lines.
			var newTaskId = Interlocked.Increment(ref _taskId);
			Log.TraceFormat("Posting task {0} ('{1}') to thread '{2}'", newTaskId, taskName, threadId);
			var chromeTask = new AsyncCefTask<T>(newTaskId, taskName, func);

			var posted = CefRuntime.PostTask(threadId, chromeTask);

			// CEF refuses to post when the target thread is unavailable; the caller gets an
			// immediate failure rather than waiting for the timeout.
			if (!posted) {
				throw new InvalidOperationException($"Cannot post task {newTaskId} '{taskName}' to thread '{threadId}'. {nameof(CefRuntime)}.{nameof(CefRuntime.PostTask)} returned 'false'.");
			}
			Log.DebugFormat("Task {0} '{1}' posted to thread '{2}'", newTaskId, taskName, threadId);

			#pragma warning disable 4014
			// Fire-and-forget timer: after one minute, cancel unless Execute already claimed the
			// task. The second continuation observes any fault so it is not left unobserved.
			Task.Delay(PostTimeout).ContinueWith(t => chromeTask.TryCancelIfNotStarted())
									.ContinueWith(t => {
										if (t.IsCanceled) {
											Log.WarnFormat("Ignoring cancellation in timeouted task");
										}
										if (t.Exception != null) {
											t.Exception.Handle(e => {
												Log.ErrorFormat("Ignoring exception in timeouted task.");
												return true;
											});
										}
									}, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			#pragma warning restore 4014

			try {
				// Completes with the func's result or exception, or is canceled by the timer if
				// Execute never started first.
				return await chromeTask.ExecutionTask.ConfigureAwait(false);
			} catch (TaskCanceledException) {
				// Only a cancel from TryCancelIfNotStarted reaches here; a started func that runs
				// past a minute is still awaited to completion.
				Log.WarnFormat("Task {0} '{1}' has not been started on thread '{2}' after {3} sec", newTaskId, taskName, threadId, PostTimeout.TotalSeconds);
				throw new TimeoutException($"Timeout exceeded for posting task {newTaskId} '{taskName}' to thread '{threadId}'");
			}
		}

		/// <summary>
		/// CEF task whose start and timeout cancel race through one counter; whichever increments
		/// it to 1 wins, and the other becomes a no-op.
		/// </summary>
		private class AsyncCefTask<T> : CefTask {
			private readonly long _id;
			private readonly string _name;
			private readonly Func<T> _func;
			private readonly Stopwatch _stopwatch = new Stopwatch();
			private readonly TaskCompletionSource<T> _executionTaskCompletionSource;
			private int _startedOrCanceledCount;

			public AsyncCefTask(long id, string name, Func<T> func) {
				_id = id;
				_name = name;
				_func = func;
				_executionTaskCompletionSource = new TaskCompletionSource<T>();
				// Measures time from posting, so logged durations include queue wait on the target
				// thread.
				_stopwatch.Start();
			}

			public Task<T> ExecutionTask {
				get {
					return _executionTaskCompletionSource.Task;
				}
			}

			public void TryCancelIfNotStarted() {
				var newValue = Interlocked.Increment(ref _startedOrCanceledCount);

				// Only the first of start or cancel sees 1; a later cancel leaves an
				// already-started result untouched.
				if (newValue == 1) {
					_executionTaskCompletionSource.SetCanceled();
				}
			}

			private bool TryStartIfNotCanceled() {
				var newValue = Interlocked.Increment(ref _startedOrCanceledCount);
				return (newValue == 1);
			}

			protected override void Execute() {
				if (TryStartIfNotCanceled()) {
					try {
						Log.TraceFormat("Executing task {0} '{1}'", _id, _name);
						var result = _func();
						Log.DebugFormat("Execution of task {0} '{1}' completed successfully after {2} ms", _id, _name, _stopwatch.ElapsedMilliseconds);
						_executionTaskCompletionSource.SetResult(result);
					} catch (Exception e) {
						Log.DebugFormat("Exception while executing task {0} '{1}' after {2} ms: {3}", _id, _name, _stopwatch.ElapsedMilliseconds, e.Message);
						_executionTaskCompletionSource.SetException(e);
					}
				} else {
					// The caller has already received a TimeoutException, so the func is never run
					// late.
					Log.WarnFormat("Skipping execution of task {0} '{1}' after {2} ms because it is canceled.", _id, _name, _stopwatch.ElapsedMilliseconds);
				}
			}
		}
	}
}
