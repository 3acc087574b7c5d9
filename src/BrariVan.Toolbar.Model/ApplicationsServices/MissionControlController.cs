/*
 * Ties the mission control component to toolbar session events. It runs it when either a
 * foreground or a background authentication completes. It stops it when either session is
 * invalidating or the toolbar is shutting down. Initialize only subscribes the handlers, so
 * nothing runs until the context raises one of these events.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ApplicationsServices;

[ManualRegistration]
public class MissionControlController : IToolbarApplicationService
{
	private static readonly ILog Log = LogManager.GetLogger<MissionControlController>();
	private readonly IToolbarContext _toolbarContext;
	private readonly IMissionControl _missionControl;

	public MissionControlController(IToolbarContext toolbarContext,
		IMissionControl missionControl)
	{
		_toolbarContext = toolbarContext;
		_missionControl = missionControl;
	}

	public Task Initialize()
	{
		// Both authentication events lead to the same start, and the session argument is
		// discarded.
		_toolbarContext.Authenticated += _ => StartMissionControl();
		_toolbarContext.AuthenticatedInBackground += _ => StartMissionControl();
		_toolbarContext.SessionInvalidating += StopMissionControl;
		_toolbarContext.BackgroundSessionInvalidating += StopMissionControl;
		_toolbarContext.ToolbarShuttingDown += StopMissionControl;
		return TaskHelper.CompletedTask;
	}

	private void StartMissionControl()
	{
		Log.Debug("Starting mission control");
		_missionControl.Run();
		Log.Debug("Mission control started");
	}

	private void StopMissionControl(RegisterAsyncOperation registerAsyncOperation)
	{
		// The handler returns void and cannot await, so the stop is wrapped in an async lambda and
		// handed to the delegate the event supplies.
		registerAsyncOperation.Invoke(async () =>
		{
			Log.Debug("Stopping mission control");
			await _missionControl.Stop();
			Log.Debug("Mission control stopped");
		});
	}
}
