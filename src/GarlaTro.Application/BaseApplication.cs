/*
 * A WPF application base that, at startup, logs the command-line arguments with passwords masked.
 * It then builds a prerequisite repository bootstrapper from application metadata, starts it
 * asynchronously and installs monitors for binding errors and for unhandled and unobserved
 * exceptions. On exit it disposes those monitors and closes the repository, waiting only a bounded
 * time. Subclasses supply the log directory, the logger and the application identifier, and may
 * override the other metadata getters and hooks. OnStartup must run before OnExit, because only
 * OnStartup assigns the repository task.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Common.Logging.Simple;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Application.Error;
using GarlaTro.Application.MetadataProviders;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Interceptors;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core;
using GarlaTro.Infrastructure.Contracts.Settings;
using GarlaTro.Infrastructure.Settings;

namespace GarlaTro.Application
{
	public abstract class BaseApplication : System.Windows.Application
	{
		private const           string MaskedPasswordArgumentValue               = "********";
		private const           string EnableFullLogArgument                     = "-fullLog";
		private const           string TreatWarningsAsErrorsArgument             = "-treatWarningsAsErrors";
		private const           string PrerequisiteRepositoryFullLogFilePath     = "repository.log";
		/// <summary>
		/// DisposeRepository waits at most this long for the repository to close, then logs an
		/// error and returns.
		/// </summary>
		private static readonly TimeSpan RepositoryDisposingTimeout              = TimeSpan.FromSeconds(15);
		/// <summary>
		/// The factory runs on the thread-pool scheduler and is shared by the bootstrapper, the
		/// continuations and the unobserved-exception monitor, so their work runs off the UI
		/// thread.
		/// </summary>
		private static readonly TaskFactory   BackgroundTaskFactory              = new TaskFactory(TaskScheduler.Default);
		/// <summary>
		/// In the startup log, the values of these arguments are replaced by
		/// MaskedPasswordArgumentValue.
		/// </summary>
		private static readonly string[]      MaskedArguments                    = new[] {WellKnownArguments.ProxyPassword, WellKnownArguments.ToolbarProxyPassword};

		/// <summary>
		/// The settings are built on first use with their own unhandled-exception strategy,
		/// separate from the instance OnStartup creates.
		/// </summary>
		private readonly Lazy<ICommandLineSettings> _commandLineSettings;
		/// <summary>
		/// One lock guards the lazy creation of both the logger and the log directory.
		/// </summary>
		private readonly Object                     _sync = new Object();

		/// <summary>
		/// These are volatile so that the unlocked first check in the getters reads a fully
		/// published value.
		/// </summary>
		private volatile ILog   _logger;
		private volatile string _logDirectory;

		private BindingErrorMonitor           _bindingErrorMonitor;
		private UnhandledExceptionMonitor     _unhandledExceptionMonitor;
		private UnobservedExceptionMonitor    _unobservedExceptionMonitor;
		private Task<IPrerequisiteRepositoryController> _repositoryTask;

		protected BaseApplication()
		{
			// Console output and error are discarded before anything else in the application runs.
			NullifyConsoleOutput();
			_commandLineSettings = new Lazy<ICommandLineSettings>
			(
				() => new CommandLineSettings
				(
					CreateUnhandledExceptionHandlingStrategy()
				  , BackgroundTaskFactory.Scheduler
				)
			);
		}

		protected ILog Logger
		{
			get
			{
				// This is the fast path without the lock; once a non-null logger is stored, it is
				// never replaced.
				if (_logger != null)
				{
					return _logger;
				}
				lock (_sync)
				{
					// The check is repeated inside the lock because another thread may have
					// created the logger meanwhile; CreateLogger then runs once, unless it returns
					// null.
					if (_logger == null)
					{
						_logger = CreateLogger();
					}
					return _logger;
				}
			}
		}

		protected string LogDirectory
		{
			get
			{
				if (_logDirectory != null)
				{
					return _logDirectory;
				}
				lock (_sync)
				{
					if (_logDirectory == null)
					{
						_logDirectory = GetLogDirectory();
					}
					return _logDirectory;
				}
			}
		}

		protected abstract String GetLogDirectory();

		protected abstract ILog CreateLogger();

		protected abstract Prerequisite<String> GetApplicationIdentifier();

		/// <summary>
		/// By default the report identifier is the same as the application identifier.
		/// </summary>
		protected virtual Prerequisite<String> GetApplicationReportIdentifier()
		{
			return GetApplicationIdentifier();
		}

		protected virtual Prerequisite<String> GetApplicationVersion()
		{
			return new ValuePrerequisite<String>("1.0.0.0");
		}

		protected virtual Prerequisite<String> GetApplicationTitle()
		{
			return new ValuePrerequisite<String>(String.Empty);
		}

		protected virtual Prerequisite<Uri> GetApplicationIcon()
		{
			return new ValuePrerequisite<Uri>(null);
		}

		protected virtual Prerequisite<String> GetDefaultTheme()
		{
			return new ValuePrerequisite<String>("Day");
		}

		protected virtual Prerequisite<IExceptionHandlingStrategy> GetUnhandledExceptionStrategy()
		{
			// Each call builds a new strategy instance.
			return new ValuePrerequisite<IExceptionHandlingStrategy>(CreateUnhandledExceptionHandlingStrategy());
		}

		protected virtual Prerequisite<IExceptionHandlingStrategy> GetLogRethrowExceptionStrategy()
		{
			// This touches Logger, so it creates the logger if it does not exist yet.
			return new ValuePrerequisite<IExceptionHandlingStrategy>(new LogRethrowExceptionHandlingStrategy(Logger));
		}

		protected virtual IExceptionHandlingStrategy CreateLoggingExceptionHandlingStrategy()
		{
			return new LogExceptionHandlingStrategy(Logger);
		}

		protected virtual IExceptionHandlingStrategy CreateUnhandledExceptionHandlingStrategy()
		{
			return new UnhandledExceptionHandlingStrategy();
		}
		
		/// <summary>
		/// The base passes no extra metadata providers to the bootstrapper.
		/// </summary>
		protected virtual Task<IPrerequisiteRepositoryController> RunBootstrapperAsync(IPrerequisiteRepositoryBootstrapper bootstrapper)
		{
			return bootstrapper.RunAsync(Array.Empty<IMetadataProvider>());
		}

		protected virtual ICommandLineSettings GetCommandLineSettings()
		{
			return _commandLineSettings.Value;
		}

		protected virtual void OnInitialized()
		{
			SetDefaultXamlLanguageToCurrent();
		}

		/// <summary>
		/// Sealed; subclasses hook in through OnBeforeStartup, which runs before the bootstrapper
		/// starts, and OnInitialized, which runs after.
		/// </summary>
		protected sealed override void OnStartup(System.Windows.StartupEventArgs e)
		{
			System.Threading.Thread.CurrentThread.Name = "UI";
			Logger.InfoFormat
			(
				"Application is starting with arguments: {0}"
			  , e.Args.Length == 0
					? "no arguments"
					: String.Join(" ", e.Args.Select(MaskArgument))
			);

			// These two strategy instances are shared by the bootstrapper and the monitors created
			// below.
			IExceptionHandlingStrategy logExceptionHandlingStrategy      = CreateLoggingExceptionHandlingStrategy();
			IExceptionHandlingStrategy unhandledExceptionHandlingStrategy = CreateUnhandledExceptionHandlingStrategy();
			IPrerequisiteRepositoryBootstrapper repositoryBootstrapper = CreateRepositoryBootsrapper(logExceptionHandlingStrategy, unhandledExceptionHandlingStrategy);
			
			// Full logging starts only when -fullLog is present; the bootstrapper receives a
			// stream factory, not an open stream.
			if (IsFullLogEnabled())
			{
				repositoryBootstrapper.EnableFullLogging(CreateLoggingStream);
			}
			// This stays null unless -treatWarningsAsErrors is given; the using blocks in OnExit
			// accept null.
			_bindingErrorMonitor        = CreateBindingErrorMonitor(unhandledExceptionHandlingStrategy);
			_unhandledExceptionMonitor  = new UnhandledExceptionMonitor(unhandledExceptionHandlingStrategy);
			_unobservedExceptionMonitor = new UnobservedExceptionMonitor(logExceptionHandlingStrategy, BackgroundTaskFactory);

			OnBeforeStartup();
			// The call returns without waiting, so OnInitialized below runs while the repository
			// may still be initializing.
			_repositoryTask = RunBootstrapperAsync(repositoryBootstrapper);
			// The continuation runs only if initialization succeeded. It reads the
			// softwareRendering setting, which defaults to "false". Only a value that parses as
			// true forces process-wide software rendering; a value that does not parse is ignored.
			_repositoryTask.ContinueWith
			(
				task =>
				{
					Logger.Info("Container initialization is completed.");
					if (Boolean.TryParse(task.Result.GetValue(new SettingsValuePrerequisite<String>(new StringSettingsKey("softwareRendering", "false"))), out Boolean isSoftwareModeEnabled))
					{
						if (isSoftwareModeEnabled)
						{
							Logger.Info("Software rendering is forced by command-line parameter");
							System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
						}
					}
				}
			  , CancellationToken.None
			  , TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously
			  , BackgroundTaskFactory.Scheduler
			);
			OnInitialized();
		}

		protected virtual void OnBeforeStartup()
		{
		}

		/// <summary>
		/// The nested using blocks first close the repository, then dispose the unobserved,
		/// unhandled and binding monitors in that order, so the monitors stay active while the
		/// repository shuts down.
		/// </summary>
		protected override void OnExit(System.Windows.ExitEventArgs arguments)
		{
			Logger.Info("Exiting application");
			base.OnExit(arguments);

			using (_bindingErrorMonitor)
			{
				using (_unhandledExceptionMonitor)
				{
					using (_unobservedExceptionMonitor)
					{
						DisposeRepository();
						Logger.InfoFormat("Application is finished with exit code: {0}", arguments.ApplicationExitCode);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the parameter is absent; the two flag checks below treat any non-null
		/// value as "on".
		/// </summary>
		protected String GetCommandLineParameterValue(String value)
		{
			return GetCommandLineSettings().TryGetParameterValue(value, out String actualValue)
					   ? actualValue
					   : null;
		}

		private static void NullifyConsoleOutput()
		{
			TextWriter writer = TextWriter.Null;
			Console.SetOut(writer);
			Console.SetError(writer);
		}

		private static void SetDefaultXamlLanguageToCurrent()
		{
			// Sets the default Language of every FrameworkElement to the current culture's IETF
			// tag, so culture-sensitive formatting in XAML bindings follows the user's culture.
			System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata
			(
				typeof(System.Windows.FrameworkElement),
				new System.Windows.FrameworkPropertyMetadata
				(
					System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)
				)
			);
		}

		private BindingErrorMonitor CreateBindingErrorMonitor(IExceptionHandlingStrategy unhandledExceptionHandlingStrategy)
		{
			if (!TreatWarningsAsErrors())
			{
				return null;
			}
			// The WPF trace sources are refreshed before the monitor is created; the monitor gets
			// its own TaskFactory on the shared background scheduler.
			PresentationTraceSources.Refresh();

			return new BindingErrorMonitor(unhandledExceptionHandlingStrategy, new TaskFactory(BackgroundTaskFactory.Scheduler));
		}

		private Boolean IsFullLogEnabled()
		{
			return GetCommandLineParameterValue(EnableFullLogArgument) != null;
		}

		private Boolean TreatWarningsAsErrors()
		{
			return GetCommandLineParameterValue(TreatWarningsAsErrorsArgument) != null;
		}

		/// <summary>
		/// Only the name=value form is matched, case-insensitively, and the name's casing from
		/// MaskedArguments is kept. For example, an argument made of a masked name, "=" and "abc"
		/// becomes that name followed by "=********". The bare "name=" and every other argument are
		/// returned unchanged.
		/// </summary>
		private static String MaskArgument(String parameterNameValue)
		{
			foreach (String maskedArgument in MaskedArguments)
			{
				var maskedArgumentPrefix = maskedArgument + "=";

				if (parameterNameValue.StartsWith(maskedArgumentPrefix, StringComparison.OrdinalIgnoreCase))
				{
					if (parameterNameValue.Length != maskedArgumentPrefix.Length)
					{
						return maskedArgumentPrefix + MaskedPasswordArgumentValue;
					}

					return parameterNameValue;
				}
			}

			return parameterNameValue;
		}

		private Stream CreateLoggingStream()
		{
			// FileMode.Create truncates any existing repository.log from a previous run, and
			// FileShare.Read lets the log be read while it is being written.
			return new FlushingFileStream
			(
				Path.Combine(LogDirectory, PrerequisiteRepositoryFullLogFilePath)
			  , FileMode.Create
			  , FileAccess.Write
			  , FileShare.Read
			);
		}

		private IPrerequisiteRepositoryBootstrapper CreateRepositoryBootsrapper
		(
			IExceptionHandlingStrategy logExceptionHandlingStrategy
		  , IExceptionHandlingStrategy unhandledExceptionHandlingStrategy
		)
		{
			var repositoryBootstrapper   = new PrerequisiteRepositoryBootstrapper(unhandledExceptionHandlingStrategy, logExceptionHandlingStrategy, BackgroundTaskFactory.Scheduler);
			// The metadata comes from the overridable getters, except the logging strategy, which
			// is passed straight through. It is wrapped so that IocRegistrationMetadataInterceptor
			// sees it before the decorator hands it to the bootstrapper.
			var metadataProvider         = (IMetadataProvider)new ApplicationConfigurationMetadataProvider
			(
				LogDirectory
			  , GetApplicationIdentifier()
			  , GetApplicationReportIdentifier()
			  , GetApplicationVersion()
			  , GetApplicationTitle()
			  , GetApplicationIcon()
			  , GetDefaultTheme()
			  , GetCommandLineSettings()
			  , new ValuePrerequisite<IExceptionHandlingStrategy>(logExceptionHandlingStrategy)
			  , GetLogRethrowExceptionStrategy()
			  , GetUnhandledExceptionStrategy()
			);

			return new PrerequisiteRepositoryBootstrapperDecorator
			(
				repositoryBootstrapper
			  , new InterceptingMetadataProvider
				(
					metadataProvider
				  , new IocRegistrationMetadataInterceptor()
				)
			);
		}

		private void DisposeRepository()
		{
			Logger.Info("Container dispose requested");

			var durationStopwatch = new Stopwatch();
			Task disposeTask = _repositoryTask.ContinueWith
			(
				task =>
				{
					// The stopwatch starts only once the repository task has completed, so the
					// logged duration covers CloseAsync alone.
					durationStopwatch.Start();

					return task.Result.CloseAsync();
				}
			  , BackgroundTaskFactory.Scheduler
			)
			.Unwrap(BackgroundTaskFactory.Scheduler)
			.ContinueWith
			(
				task =>
				{
					durationStopwatch.Stop();
					Logger.TraceFormat("Container is disposed, duration: {0}.", durationStopwatch.Elapsed);
				}
			  , new CancellationToken()
			  , TaskContinuationOptions.LongRunning
			  , BackgroundTaskFactory.Scheduler
			);
			try
			{
				// This blocks the calling thread for up to 15 seconds; a timeout does not cancel
				// the close, which keeps running in the background.
				if (!disposeTask.Wait(RepositoryDisposingTimeout))
				{
					Logger.ErrorFormat("Container is not disposed in {0}", RepositoryDisposingTimeout);
				}
			}
			catch (AggregateException exception)
			{
				// Nested failures are flattened so that the log shows the first underlying
				// exception.
				Logger.ErrorFormat("An exception occurred during the container disposing: {0}", exception.Flatten().InnerException);
			}
		}
	}

	/// <summary>
	/// Flush(true) pushes each flush through to the disk, not only to the operating-system cache,
	/// so the full repository log is written out as it grows.
	/// </summary>
	internal sealed class FlushingFileStream : FileStream
	{
		public FlushingFileStream(String path, FileMode mode, FileAccess access, FileShare share)
		  : base(path, mode, access, share)
		{
		}

		public FlushingFileStream(String path, FileMode mode, FileAccess access, FileShare share, Int32 bufferSize, FileOptions options)
		  : base(path, mode, access, share, bufferSize, options)
		{
		}

		public override void Flush()
		{
			base.Flush(true);
		}
	}
}
