/*
 * Coordinates mission control. It launches entry points through the launch strategy, relays
 * application shutdown events to the application observer, and delegates layout loading, saving
 * and serialization. It also runs the ordered shutdown of all ambassadors: it announces the
 * pending shutdown of each bundle's applications, saves the layout, closes ordinary ambassadors in
 * parallel, and closes the multi-process host ambassador last. Continuations run on the scheduler
 * of the injected TaskFactory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Scaffolding;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.Layout;
using GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Infrastructure.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class MissionControlController: IMissionControlController
    {
        private static readonly ILog  Logger = LogManager.GetLogger<MissionControlController>();

        private readonly IAmbassadorRepository _ambassadorRepository;
        private readonly IMissionControlLayoutController _layoutController;
        private readonly IApplicationObserver _applicationObserver;
        private readonly ILaunchEntryPointStrategy _launchEntryPointStrategy;
        private readonly IMetadataRepository _metadataRepository;
        private readonly ISerializer _serializer;
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// When this is set, the private SaveLayout returns a completed task and the layout
        /// controller is never asked to store anything.
        /// </summary>
        private readonly bool _skipStoringLayout;

        public MissionControlController(
            IAmbassadorRepository ambassadorRepository,
            IMissionControlLayoutController layoutController,
            IApplicationObserver applicationObserver,
            ILaunchEntryPointStrategy launchEntryPointStrategy,
            IMetadataRepository metadataRepository,
            ISerializer serializer,
            TaskFactory taskFactory,
            bool skipStoringLayout)
        {
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));
            Guard.ArgumentIsNotNull(layoutController, nameof(layoutController));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(applicationObserver, nameof(applicationObserver));
            Guard.ArgumentIsNotNull(launchEntryPointStrategy, nameof(launchEntryPointStrategy));
            Guard.ArgumentIsNotNull(metadataRepository, nameof(metadataRepository));

            _ambassadorRepository = ambassadorRepository;
            _layoutController = layoutController;
            _applicationObserver = applicationObserver;
            _launchEntryPointStrategy = launchEntryPointStrategy;
            _metadataRepository = metadataRepository;
            _serializer = serializer;
            _taskFactory = taskFactory;
            _skipStoringLayout = skipStoringLayout;
        }

        /// <summary>
        /// The continuations in Shutdown are scheduled on this scheduler.
        /// </summary>
        private TaskScheduler Scheduler { get { return _taskFactory.Scheduler; } }

        public Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(DesktopShellEntryPointLaunchRequestDto launchRequest)
        {
            Guard.ArgumentIsNotNull(launchRequest, nameof(launchRequest));

            Logger.InfoFormat("Mission control is launching entry point {0} in application bundle.", launchRequest.EntryPoint);

            // The strategy produces the launched entry point instance; this method only adds
            // logging.
            return _launchEntryPointStrategy.ExecuteAsync(launchRequest);
        }

        public void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto applicationInstance)
        {
            Guard.ArgumentIsNotNull(applicationInstance, nameof(applicationInstance));

            Logger.InfoFormat("Mission control received event that application bundle {0} is shutdown.", applicationInstance);

            _applicationObserver.OnApplicationShutdown(applicationInstance);
        }

        public Task Shutdown()
        {
            Logger.Info("Mission control is starting shutdown.");

            // Begin-shutdown events are raised synchronously for each ambassador the repository
            // lists, before any saving or closing starts.
            foreach (var ambassador in _ambassadorRepository.GetAmbassadors())
            {
                OnBeginApplicationShutdown(ambassador);
            }

            // The host ambassador is obtained or created now, so the final steps close this same
            // instance.
            var multiProcessHostAmbassador = _ambassadorRepository.GetOrCreateMultiProcHostAmbassador();

            return
                SaveLayout(true)
                    .ContinueWith(_ =>
                    {
                        // Ordinary ambassadors are closed here, in parallel; the host is filtered
                        // out because it is closed in its own step afterwards.
                        var ambassadors = _ambassadorRepository.GetAmbassadors().Where(x => !x.IsMultiProcHostAmbassador).ToArray();

                        if (ambassadors.Length == 0)
                        {
                            return ThreadingExtensions.TrueTask;
                        }

                        var tasks = new Task[ambassadors.Length];

                        for (var i = 0; i < ambassadors.Length; i++)
                        {
                            var ambassador = ambassadors[i];
                            // Each shutdown is followed by a logging continuation. A ContinueWith
                            // task completes according to its own delegate, so a failed bundle
                            // shutdown is logged instead of faulting the combined wait.
                            tasks[i] = ambassador.ShutdownApplicationAsync().ContinueWith(task => LogBundleShutDown(task, ambassador.ApplicationInstanceId), Scheduler);
                        }

                        return _taskFactory.ContinueWhenAll(tasks, __ => Logger.Info("Application bundles shutdown is completed."));
                    }, Scheduler).Unwrap(Scheduler)
                    .ContinueWith(_ => multiProcessHostAmbassador.ShutdownApplicationAsync(), Scheduler).Unwrap(Scheduler)
                    .ContinueSynchronouslyWith(
                        t =>
                        {
                            // The host's result is logged from the host shutdown task t, whether
                            // that task succeeded or failed.
                            LogBundleShutDown(t, multiProcessHostAmbassador.ApplicationInstanceId);
                            Logger.Info("Mission control is shutdown.");
                        },
                        Scheduler);
        }

        private static void LogBundleShutDown(Task task, string ambassadorApplicationInstanceId)
        {
            // A fault is reported through the task's AggregateException; the task is used here
            // only for logging and is never rethrown.
            if (task.Exception == null)
            {
                Logger.InfoFormat("Application bundle {0} is shutdown.", ambassadorApplicationInstanceId);
            }
            else
            {
                Logger.ErrorFormat("Application bundle {0} is shutdown with error {1}.", ambassadorApplicationInstanceId, task.Exception.CreateLogMessage());
            }
        }

        private void OnBeginApplicationShutdown(IAmbassadorControllerProxy ambassador)
        {
            // One begin-shutdown event is raised per application registered for the ambassador's
            // bundle, each paired with the ambassador's instance id; a bundle with two
            // applications yields two events.
            foreach (var application in _metadataRepository.GetApplications(ambassador.BundleId))
            {
                var descriptor = new DesktopShellApplicationInstanceDto(application, ambassador.ApplicationInstanceId);
                _applicationObserver.OnBeginApplicationShutdown(descriptor);
            }
        }

        public Task<bool> BringToFront(UiKey componentKey)
        {
            // Bringing a component to the front always goes through the host ambassador, which is
            // created if needed.
            return _ambassadorRepository.GetOrCreateMultiProcHostAmbassador().BringToFront(componentKey);
        }

        public Task SaveLayout()
        {
            // Public saves pass false; only Shutdown passes true.
            return SaveLayout(false);
        }

        public BaseAmbassadorComponentLayout DeserializeAmbassadorComponentLayout(string layout)
        {
            return _serializer.DeserializeFromString<BaseAmbassadorComponentLayout>(layout);
        }

        public string SerializeAmbassadorComponentLayout(BaseAmbassadorComponentLayout layout)
        {
            return _serializer.SerializeToString(layout);
        }

        public Task LoadLayout(MissionControlComponentLayout[] layouts)
        {
            return _layoutController.LoadLayoutAsync(layouts);
        }

        public Task<MissionControlComponentLayout[]> GetLayout()
        {
            return _layoutController.GetLayoutAsync();
        }

        private Task SaveLayout(bool isMissionControlShutdown)
        {
            return _skipStoringLayout ? ThreadingExtensions.TrueTask : _layoutController.SaveLayoutAsync(isMissionControlShutdown);
        }
    }
}
