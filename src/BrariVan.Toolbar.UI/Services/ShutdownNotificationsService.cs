/*
 * During toolbar shutdown, tells running apps the closing reason, then runs the
 * prepare-to-shutdown broadcast and the mission control shutdown together as an operation that
 * shutdown waits for. In parallel, a shutting-down message is scheduled for one second later. Two
 * cancellation sources link the parts: the finished preparation cancels the message, and the
 * message's primary button cancels the broadcast.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Synapse.Client.Consume;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services
{
	[ManualRegistration]
	public class ShutdownNotificationsService : IToolbarApplicationService
	{
		private static readonly ILog Log = LogManager.GetLogger<ShutdownNotificationsService>();

		private readonly IToolbarContext _toolbarContext;
		private readonly Func<IUserMessageService> _userMessageServiceFactory;
		private readonly Func<IPrepareToShutdownServiceConsumer> _shutdownActionInvocatorFactory;
		private readonly IRunningApplicationRepository _runningAppRepository;
		private readonly IMissionControlForToolbar _missionControlForToolbar;

		public ShutdownNotificationsService(IToolbarContext toolbarContext, Func<IUserMessageService> userMessageServiceFactory, Func<IPrepareToShutdownServiceConsumer> shutdownActionInvocatorFactory, IRunningApplicationRepository runningAppRepository, IMissionControlForToolbar missionControlForToolbar)
		{
			_toolbarContext = toolbarContext;
			_userMessageServiceFactory = userMessageServiceFactory;
			_shutdownActionInvocatorFactory = shutdownActionInvocatorFactory;
			_runningAppRepository = runningAppRepository;
			_missionControlForToolbar = missionControlForToolbar;
		}

		/// <summary>
		/// Only subscribes; nothing else happens until the toolbar raises ToolbarShuttingDown.
		/// </summary>
		public Task Initialize()
		{
			_toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
			return TaskHelper.CompletedTask;
		}

		private void OnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
		{
			CancellationTokenSource operationCancellationTokenSource = new CancellationTokenSource();
			CancellationTokenSource messageCancellationTokenSource = new CancellationTokenSource();

			// Registering the task lets shutdown wait for the preparation. Closing reason
			// ToolbarClosing is passed to every closable app.
			registerAsyncOperation(() => PerformPrepareToShutdown(messageCancellationTokenSource, operationCancellationTokenSource.Token, AppClosingReason.ToolbarClosing));

			// Runs on the thread pool. If preparation finishes within one second, the delay is
			// cancelled and the resulting cancellation is swallowed, so no message appears. Other
			// exceptions are logged, not thrown.
			TaskHelper.IgnoreAwait(
				TaskHelper.IgnoreCancellation(
					TaskHelper.ScheduleOnThreadPool(
						async () =>
						{
							await Task.Delay(TimeSpan.FromSeconds(1), messageCancellationTokenSource.Token);
							var userMessageService = _userMessageServiceFactory();
							var result = await userMessageService.Show(UserMessageType.ShuttingDown, messageCancellationTokenSource.Token);
							// The primary button cancels only the token given to the broadcast.
							// Mission control's Shutdown takes no token and keeps running.
							if (result == Foundation.UI.Dialogs.PopupResult.PrimaryButton)
							{
								operationCancellationTokenSource.Cancel();
							}
						}, CancellationToken.None)), Log, "Exception during showing logs");
		}

		private async Task PerformPrepareToShutdown(
			CancellationTokenSource messageCancellationTokenSource,
			CancellationToken cancellationToken,
			AppClosingReason closingReason)
		{
			// Only instances that implement IIndirectlyClosableApp are told the reason, and they
			// are told before any shutdown message is sent.
			var runningApps = _runningAppRepository.GetRunningApplications().SelectMany(x => x.Instances).OfType<IIndirectlyClosableApp>();
			foreach (IIndirectlyClosableApp app in runningApps)
			{
				app.SetClosingReason(closingReason);
			}

			// Both calls run concurrently, and each call's exceptions are logged and dropped, so
			// one failure does not stop the other or the awaiting shutdown.
			await TaskHelper.WhenAll(
				TaskHelper.LogAndIgnoreExceptions(_shutdownActionInvocatorFactory().SendPrepareToShutdownToAllSubscribers(cancellationToken), Log, "Exception during prepare to shutdown over synapse"),
				TaskHelper.LogAndIgnoreExceptions(_missionControlForToolbar.Shutdown(), Log, "Exception during mission control shut down"));

			// Cancels the pending delay or the open message once preparation has finished, whether
			// or not it succeeded.
			messageCancellationTokenSource.Cancel();
		}
	}
}
