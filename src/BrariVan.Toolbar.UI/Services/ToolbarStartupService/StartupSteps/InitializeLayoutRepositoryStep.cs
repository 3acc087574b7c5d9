/*
 * Runs the layout repository's initialization as one startup step and turns a failure into safe
 * mode rather than a failed step. Perform hands back a continuation of Initialize, so the step
 * completes only after the repository task has finished.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Exception = System.Exception;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
	/// <summary>
	  /// [Startup Step] Initializes LayoutRepository, which loads and caches some data from the server.
	  /// </summary>
	  internal sealed class InitializeLayoutRepositoryStep : IStartupStep
	{
		private readonly ILayoutRepository _layoutRepository;
		private readonly IToolbarContextWriter _toolbarContextWriter;
		private static readonly ILog Log = LogManager.GetLogger<InitializeLayoutRepositoryStep>();

		public InitializeLayoutRepositoryStep(ILayoutRepository layoutRepository, IToolbarContextWriter toolbarContextWriter)
		{
			if (layoutRepository == null) throw new ArgumentNullException(nameof(layoutRepository));

			_layoutRepository = layoutRepository;
			_toolbarContextWriter = toolbarContextWriter;
		}

		public Task Perform(StartupContext startupContext)
		{
			// The continuation runs whatever the outcome, but safe mode is switched on only when
			// the task faulted. A cancelled Initialize passes silently. After a fault the returned
			// task still completes normally, so callers awaiting Perform never see the exception.
			return _layoutRepository.Initialize().ContinueWith(task =>
			{
				if (task.IsFaulted)
				{
					Log.Warn("SAFE MODE: Failed to initialize LayoutRepository", task.Exception);
					_toolbarContextWriter.NotifyToolbarSafeModeOn();
				}
			});
		}

        public string Description => "Initializes layouts data provider";
	}
}
