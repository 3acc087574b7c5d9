/*
 * Collects direct-link URIs from this process's command line and from later instances started with
 * a URI. Each one goes to the execution service once the toolbar has started and is authenticated.
 * URIs that arrive too early wait in a lock-guarded queue, which is drained on startup and again
 * after re-authentication. Initialize subscribes to the context events and the shutdown handler
 * removes them all. Every handler moves its work to the thread pool and only logs exceptions.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.UriHandling
{
	[ManualRegistration]
	internal class UriHandler : IToolbarApplicationService
	{
		private readonly IToolbarContext _toolbarContext;
		private readonly Func<IUriActionExecutionService> _uriHandlingServiceFactory;
		private readonly ICommandLineArguments _commandLineArguments;

		/// <summary>
		/// This list is shared across thread-pool callbacks, so every read and write of it happens
		/// under a lock on the list. It holds URI strings in arrival order.
		/// </summary>
		private readonly LinkedList<string> _postponedUris = new LinkedList<string>();

		private static readonly ILog Log = LogManager.GetLogger<UriHandler>();

		public UriHandler(IToolbarContext toolbarContext, Func<IUriActionExecutionService> uriHandlingServiceFactory, ICommandLineArguments commandLineArguments)
		{
			_toolbarContext = toolbarContext;
			_uriHandlingServiceFactory = uriHandlingServiceFactory;
			_commandLineArguments = commandLineArguments;
		}

		public Task Initialize()
		{
			_toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
			_toolbarContext.ToolbarStarted += OnToolbarStarted;
			_toolbarContext.NextInstanceStartup += OnToolbarAnotherInstanceStarted;
			_toolbarContext.Authenticated += OnToolbarAuthenticated;

			return TaskHelper.CompletedTask;
		}

		private void OnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
		{
			_toolbarContext.Authenticated -= OnToolbarAuthenticated;
			_toolbarContext.NextInstanceStartup -= OnToolbarAnotherInstanceStarted;
			_toolbarContext.ToolbarStarted -= OnToolbarStarted;
			_toolbarContext.ToolbarShuttingDown -= OnToolbarShuttingDown;
		}

		private void OnToolbarAuthenticated(ISession session)
		{
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(() => 
				{
					// Authentication that happens before startup is ignored here because the
					// startup handler drains the queue itself. This branch only picks up URIs
					// queued while a session had expired.
					if (_toolbarContext.ToolbarHasStarted)
					{
						Log.DebugFormat("Toolbar is re-authenticated after session expiration. Executing uri actions which has been postponed while session been expired.");

						ExecutePostponedUriCommands();
					}
				}), 
				Log, "Exception while handling re-authentication");
		}

		private void OnToolbarStarted()
		{
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(
					() =>
					{
						var urlString = _commandLineArguments.UriAction;
						if (!string.IsNullOrEmpty(urlString))
						{
							// if uri is specified in command line of started instance there is no harm in processing it first - advantage is that we can show
							// all related dialogs (e.g. test message) before workspace dialog (which is more important for users at least when it occurs at all)
							Log.DebugFormat("Adding url specified in command line as first item in processing queue");

							// The command-line URI is added to the queue instead of being executed
							// directly, so it goes through the same duplicate check as any other
							// queued URI.
							PostponeUriCommandExecution(urlString);
						}

						ExecutePostponedUriCommands();
					}),
				Log, "Exception while handling startup");
		}

		private void OnToolbarAnotherInstanceStarted(NextInstanceStartupEventArgs eventArgs)
		{
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(
					() =>
					{
						var commandLineArgumentParser = new CommandLineArgumentParser(eventArgs.Args);

						// The args belong to the newly started process, so the value is read with
						// a fresh parser rather than from this process's own command-line
						// arguments.
						var uri = commandLineArgumentParser.GetCommandLineArgumentValue(nameof(CommandLineArgumentNames.UriAction));
						if (string.IsNullOrEmpty(uri))
						{
							Log.DebugFormat("Uri is not specified in command line of started instance. Skipping uri handling.");
							return;
						}

						Log.InfoFormat("Another instance of Toolbar is started by uri '{0}'.", uri);

						var isPostponed = false;

						// The state is checked once without the lock so the usual
						// started-and-authenticated case skips locking. It is checked again inside
						// the lock because it may change in between.
						if (!_toolbarContext.ToolbarHasStarted || !_toolbarContext.IsAuthenticated)
						{
							// If toolbar is not completely started yet or we got here after session expiration
							// don't try to execute uri now because we can't check if session is still valid 
							// so we will handle it when toolbar is re-authenticated
							lock (_postponedUris)
							{
								if (!_toolbarContext.ToolbarHasStarted || !_toolbarContext.IsAuthenticated)
								{
									isPostponed = true;

									Log.InfoFormat("Toolbar is not started or session is expired. Postponing handling of uri '{0}'.", uri);

									PostponeUriCommandExecution(uri);
								}
							}
						}

						if (!isPostponed)
						{
							ExecuteUriCommand(uri);
						}
					}),
				Log, "Exception while handling another instance startup");
		}

		private void PostponeUriCommandExecution(string uriString)
		{
			lock (_postponedUris)
			{
				var uri = uriString;
				// Only the last queued entry is compared. The same URI twice in a row is queued
				// once, but the sequence A, B, A still queues three items.
				if (_postponedUris.Count == 0 || _postponedUris.Last.Value != uri)
				{
					// It is possible to have two OnToolbarStarted handlers running at the same time. Thus, when Toolbar is started with 
					// URI scheme the same uri may end up twice in queue.
					_postponedUris.AddLast(uri);
				}
				else
				{
					Log.DebugFormat("Uri '{0}' is already added to postponed uri queue. Skipping adding.", uriString);
				}
			}
		}

		private void ExecutePostponedUriCommands()
		{
			string[] postponedUrisCopy = null;
			lock (_postponedUris)
			{
				// The queue is copied and cleared under the lock and the URIs run outside it, so
				// URIs that arrive during execution wait for the next drain.
				postponedUrisCopy = _postponedUris.ToArray();
				_postponedUris.Clear();
			}

			if (!postponedUrisCopy.Any())
			{
				Log.DebugFormat("There aren't any uris queued to be handled on startup. Skipping processing.");
				return;
			}

			Log.InfoFormat("There are {0} uris queued to be handled on startup. Processing...", postponedUrisCopy.Length);

			foreach (var uriString in postponedUrisCopy)
			{
				ExecuteUriCommand(uriString);
			}
		}

		private void ExecuteUriCommand(string uriString)
		{
			// The action is not awaited, so the next URI in a drain starts without waiting for
			// this one to finish.
			TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(_uriHandlingServiceFactory().ExecuteUriActionAndHandleErrors(uriString), Log, "Exception while handling uri '{0}'", uriString));
		}
	}
}
