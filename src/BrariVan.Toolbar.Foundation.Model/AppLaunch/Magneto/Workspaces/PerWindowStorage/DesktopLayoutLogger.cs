/*
 * Writes every desktop layout that arrives on the legacy layout stream into a dedicated
 * "WorkspacesLayout" log. Initialize subscribes once and moves each notification onto the
 * thread-pool scheduler, so the JSON serialization runs there rather than on the thread that
 * produced the layout. It then returns an already completed task. Each layout is logged as a start
 * marker, one indented JSON entry per workspace, the area-to-app-key mapping, and an end marker.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Scheduler;
using Newtonsoft.Json;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	[ManualRegistration]
    class DesktopLayoutLogger : IToolbarApplicationService
    {
        private static readonly ILog WorkspacesLayoutLogger = LogManager.GetLogger("WorkspacesLayout");
        private readonly ILegacyLayoutStreamProvider _layoutStreamProvider;
        private readonly ISchedulerProvider _schedulerProvider;

        public DesktopLayoutLogger(ILegacyLayoutStreamProvider layoutStreamProvider, ISchedulerProvider schedulerProvider)
        {
            _layoutStreamProvider = layoutStreamProvider;
            _schedulerProvider = schedulerProvider;
        }

        public Task Initialize()
        {
	        _layoutStreamProvider.DesktopLayoutStream
                .ObserveOn(_schedulerProvider.ThreadPool)
				.Subscribe(LogDesktopLayoutChanged);
            return TaskHelper.CompletedTask;
        }

        private static void LogDesktopLayoutChanged(DesktopLayoutStreamUnit desktopLayout)
        {
            WorkspacesLayoutLogger.Info("---Layout changed, dumping workspaces---");
            foreach (var workspace in desktopLayout.Workspaces)
            {

                // The contract resolver decides which workspace members appear in the dump. The
                // settings object is rebuilt for each workspace.
                var serializeOptions = new JsonSerializerSettings
                {
                    ContractResolver = WorkspaceLayoutLogContractResolver.Instance
                };
                var serializedWorkspace = JsonConvert.SerializeObject(workspace, Formatting.Indented, serializeOptions);
                WorkspacesLayoutLogger.Info(Environment.NewLine + serializedWorkspace);
            }
            // The mapping is serialized with default settings, unlike the workspaces above, so no
            // member filtering applies to it.
            WorkspacesLayoutLogger.Info("Area to appKey Mapping: " + Environment.NewLine + JsonConvert.SerializeObject(desktopLayout.AreaToAppKeyMapping, Formatting.Indented));
            WorkspacesLayoutLogger.Info("---Layout changed, workspaces dumped---");
        }
    }
}
