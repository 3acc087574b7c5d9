/*
 * Splash-screen progress tracker that forwards reports and pause requests to a pausable progress
 * sink and, when disposed, disposes an external resource. Static no-op variants pair an empty
 * disposable with a progress whose pause does nothing and which either discards reports or passes
 * them to an optional plain progress.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;
	using System.Reactive.Disposables;

	using BrariVan.Toolbar.Foundation.Model;

	public class SplashScreenProgressTracker : ISplashScreenProgressTracker
	{
		/// <summary>
		/// Shared instance with no window context that discards every report.
		/// </summary>
		public static readonly ISplashScreenProgressTracker NoOpSplashScreenProgressTracker = new SplashScreenProgressTracker(
			Disposable.Empty,
			NoOpPausableProgress.Instance,
			null);

		/// <summary>
		/// Builds a new tracker on each call that forwards reports to externalProgress when one is
		/// given and discards them otherwise; WindowContext is null.
		/// </summary>
		public static SplashScreenProgressTracker NoOp(IProgress<IProgressStatus> externalProgress = null)
		{
			return new SplashScreenProgressTracker(
				Disposable.Empty,
				new NoOpPausableProgress(externalProgress),
				null);
		}

		private readonly IDisposable _externalDisposable;
		private readonly IPausableProgress _externalProgress;

		public SplashScreenProgressTracker(IDisposable externalDisposable, IPausableProgress externalProgress,
			IWindowContextReference windowContext)
		{
			// Only the window context may be null, as both no-op variants pass.
			Argument.RequireNotNull<IDisposable>(externalDisposable, "externalDisposable");
			Argument.RequireNotNull<IPausableProgress>(externalProgress, "externalProgress");

			_externalDisposable = externalDisposable;
			_externalProgress = externalProgress;
			WindowContext = windowContext;
		}

		private sealed class NoOpPausableProgress : IPausableProgress
		{
			private readonly IProgress<IProgressStatus> _progress;

			public static readonly NoOpPausableProgress Instance = new NoOpPausableProgress();

			public NoOpPausableProgress(IProgress<IProgressStatus> progress = null)
			{
				_progress = progress;
			}

			public void Report(IProgressStatus value)
			{
				_progress?.Report(value);
			}

			/// <summary>
			/// Pausing does nothing, and disposing the returned empty disposable does nothing
			/// either.
			/// </summary>
			public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction)
			{
				return Disposable.Empty;
			}
		}

		public void Dispose()
		{
			// Disposes only the external resource, not the progress sink.
			_externalDisposable.Dispose();
		}

		public void Report(IProgressStatus value)
		{
			_externalProgress.Report(value);
		}

		public IWindowContextReference WindowContext { get; }

		public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction)
		{
			return _externalProgress.PauseForUserInput(notificationText, hintButtonText, hintButtonAction);
		}
	}
}
