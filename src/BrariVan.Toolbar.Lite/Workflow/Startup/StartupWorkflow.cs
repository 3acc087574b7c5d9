/*
 * Runs the ordered startup steps behind a splash screen, reporting progress and recording each
 * step in the perf monitor. Perform shows the splash, links its close event to a cancellation
 * token and calls Start. Start sorts the steps, checks the token before each one and runs each on
 * the thread pool. Failures are logged as fatal and rethrown. Once the splash is shown, the
 * finally block unsubscribes and disposes it whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Startup;
using Autofac.Features.Metadata;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;

namespace BrariVan.Toolbar.Lite.Workflow.Startup
{
    internal class StartupWorkflow : IStartupWorkflow
    {
        private static readonly ILog Log = LogManager.GetLogger<StartupWorkflow>();
        private readonly ISplashScreenProgressViewModel _splashScreenProgressViewModel;
        private readonly ISplashScreenService _splashScreenService;
        /// <summary>
        /// Steps arrive with metadata in whatever order the container gives them. Only Start sorts
        /// them, by ExecutionOrder.
        /// </summary>
        private readonly IEnumerable<Meta<IStartUpStep, StartupStepMetaData>> _startupSteps;

        public StartupWorkflow(
            IEnumerable<Meta<IStartUpStep, StartupStepMetaData>> startupSteps,
            ISplashScreenService

            splashScreenService,
            ISplashScreenProgressViewModelFactory splashScreenProgressViewModelFactory)
        {
            // One progress view model is made per workflow instance. It is both shown by the
            // splash screen and the source of the progress mediator used by Start.
            _splashScreenProgressViewModel = splashScreenProgressViewModelFactory.CreateLiteStartupProgress();
            _splashScreenService = splashScreenService;
            _startupSteps = startupSteps;
        }

        /// <inheritdoc cref="IStartupWorkflow" />
        public async Task Perform(ToolbarContext toolbarContext, PerfMonitor startupPerfMonitor)
        {
            var splashScreenViewModel = _splashScreenService.ShowSplashScreen(_splashScreenProgressViewModel);
            // Closing the splash popup cancels this token. The check runs only between steps, so a
            // step that is already running is not interrupted.
            var startupCancellation = new CancellationTokenSource();

            try
            {
                startupPerfMonitor.RecordStep("Show splash screen");
                splashScreenViewModel.ClosePopup += startupCancellation.Cancel;

                var launchProgress = _splashScreenProgressViewModel.ProgressMediator;
                await Start(
                    launchProgress,
                    toolbarContext,
                    startupPerfMonitor,
                    splashScreenViewModel.WindowContext,
                    startupCancellation.Token);
                // Logged under this label only when every step succeeds. The caller then logs the
                // same monitor again under its own label.
                startupPerfMonitor.LogStartupInstrumentationReport("Toolbar");
            }
            catch (Exception)
            {
                Log.Fatal("Startup workflow finished with exception. Toolbar will quit.");
                // Rethrown so that the lazy startup task faults and the launch calls awaiting it
                // fail as well.
                throw;
            }
            finally
            {
                // Unsubscribed before Dispose so that a close event raised while disposing cannot
                // cancel an already finished token.
                splashScreenViewModel.ClosePopup -= startupCancellation.Cancel;
                splashScreenViewModel.Dispose();
            }
        }

        private async Task Start(
            IProgress<IProgressStatus> launchProgress,
            ToolbarContext toolbarContext,
            PerfMonitor startupPerfMonitor,
            IWindowContext windowContext,
            CancellationToken cancellationToken)
        {
            // Reported before the loop, so the splash shows this status even with no steps or an
            // early cancel.
            launchProgress.Report(ProgressStatus.Initializing);

            // OrderBy is stable, so equal ExecutionOrder values keep their supplied order. For
            // example, orders 2, 1, 2 run as the second, the first, then the third step.
            foreach (var step in _startupSteps.OrderBy(s => s.Metadata.ExecutionOrder))
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // Perform's catch logs this as fatal and rethrows it like any other failure.
                    throw new StartupInterruptedException("User cancelled startup", ShutdownReason.LiteShutdownOnUserCancelledStartup);
                }

                // The stopwatch is stopped at once, so the logged Resolve time is always about 0
                // ms.
                var sw = Stopwatch.StartNew();
                sw.Stop();


                await TaskHelper.RunOnThreadPool(
                () =>
                {
                    // Only this namespace prefix is stripped from the step's ToString for the log.
                    // A name without that prefix is logged whole.
                    Log.InfoFormat("Performing startup step: {0}.", step.Value.ToString().Replace("BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps.", string.Empty));
                    var startUpStep = step.Value;
                    if (startUpStep.Report != null)
                    {
                        // A step whose Report is null leaves the previous status on the splash
                        // screen.
                        launchProgress.Report(startUpStep.Report);
                    }
                    return startUpStep.Perform(toolbarContext, windowContext);
                });

                // Recorded after the awaited step, so a step that throws leaves no entry.
                startupPerfMonitor.RecordStep($"{step.Value.Description} (Resolve: {sw.ElapsedMilliseconds}ms)");
            }
        }
    }
}
