/*
 * Checks StartupWorkflow: that it runs its steps by ascending ExecutionOrder, reports each step's
 * progress status, disposes the splash and drops its ClosePopup handler, and stops on a failing
 * step or when the splash is closed. Step builds steps that add their name to _performed when
 * performed and may throw or run a callback afterwards; the Splash and Progress fakes record
 * disposal, ClosePopup subscribers and reported statuses. xUnit makes a new instance of the class
 * for each test, so these lists start empty every time, while the static Statuses cache is shared
 * by all tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac.Features.Metadata;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Workflow.Startup;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Xunit;

namespace BrariVan.Tests.Lite
{
    public class LiteStartupWorkflowTests
    {
        /// <summary>
        /// Names of the performed steps, in the order they ran.
        /// </summary>
        private readonly List<string> _performed = new List<string>();
        private readonly Splash _splash = new Splash();
        private readonly Progress _progress = new Progress();

        [Fact]
        public async Task Steps_run_in_execution_order_and_report_their_progress()
        {
            // Given out of order on purpose: orders 140, 10, 40 and 30 sort ascending to input,
            // config, services, terms.
            await Workflow(Step("terms", 140), Step("input", 10), Step("services", 40, report: false), Step("config", 30))
                .Perform(new ToolbarContext(), new PerfMonitor());

            Assert.Equal(new[] { "input", "config", "services", "terms" }, _performed);
            // Initializing comes first, then one status per step in run order; services is missing
            // because it was built with report: false and so has a null Report.
            Assert.Equal(new[] { ProgressStatus.Initializing, Status("input"), Status("config"), Status("terms") }, _progress.Reported);
            Assert.True(_splash.Disposed);
            // Zero means every ClosePopup handler the workflow added has been removed again.
            Assert.Equal(0, _splash.ClosePopupHandlers);
        }

        [Fact]
        public async Task A_failing_step_stops_startup_and_fails_it()
        {
            // Kept so the test can check that this very instance comes out, not a wrapper.
            var failure = new InvalidOperationException("no configuration");

            var thrown = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                Workflow(Step("input", 10), Step("config", 30, fail: failure), Step("services", 40))
                    .Perform(new ToolbarContext(), new PerfMonitor()));

            Assert.Same(failure, thrown);
            // The failure in config (order 30) stops the run, so services (order 40) never runs,
            // and the splash is still disposed.
            Assert.Equal(new[] { "input", "config" }, _performed);
            Assert.True(_splash.Disposed);
            Assert.Equal(0, _splash.ClosePopupHandlers);
        }

        [Fact]
        public async Task Closing_the_splash_interrupts_startup_before_the_next_step()
        {
            // The step records its name, then raises ClosePopup as though the user closed the
            // splash while it ran.
            var closing = Step("input", 10, then: () => _splash.RaiseClosePopup());

            var thrown = await Assert.ThrowsAsync<StartupInterruptedException>(() =>
                Workflow(closing, Step("config", 30)).Perform(new ToolbarContext(), new PerfMonitor()));

            // The interruption carries the cancelled-startup reason, and config never runs after
            // it.
            Assert.Equal(ShutdownReason.LiteShutdownOnUserCancelledStartup, thrown.ShutdownReason);
            Assert.Equal(new[] { "input" }, _performed);
            Assert.True(_splash.Disposed);
        }

        /// <summary>
        /// Builds a workflow over the shared fakes; the order of the arguments doesn't matter
        /// because the workflow sorts by ExecutionOrder.
        /// </summary>
        private IStartupWorkflow Workflow(params Meta<IStartUpStep, StartupStepMetaData>[] steps)
        {
            return new StartupWorkflow(steps, new SplashService(_splash), new ProgressFactory(_progress));
        }

        /// <summary>
        /// The name is recorded before fail is thrown and before then runs, so a failing or
        /// interrupting step still shows in _performed.
        /// </summary>
        private Meta<IStartUpStep, StartupStepMetaData> Step(string name, int order, bool report = true, Exception fail = null, Action then = null)
        {
            var step = new RecordingStep(name, report ? Status(name) : null, () =>
            {
                _performed.Add(name);
                if (fail != null)
                {
                    throw fail;
                }

                then?.Invoke();
            });
            return new Meta<IStartUpStep, StartupStepMetaData>(step, new StartupStepMetaData { ExecutionOrder = order });
        }

        /// <summary>
        /// Static cache so Status returns the same instance for a name; NamedStatus keeps reference
        /// equality, so the expected list in a test and the step's Report only compare equal
        /// because they share instances.
        /// </summary>
        private static readonly Dictionary<string, IProgressStatus> Statuses = new Dictionary<string, IProgressStatus>();

        private static IProgressStatus Status(string name)
        {
            // Locked because the dictionary is static and may be reached from more than one
            // thread.
            lock (Statuses)
            {
                if (!Statuses.TryGetValue(name, out var status))
                {
                    Statuses[name] = status = new NamedStatus(name);
                }

                return status;
            }
        }

        /// <summary>
        /// A status told apart only by its name; ToString makes assertion failures print that name.
        /// </summary>
        private sealed class NamedStatus : IProgressStatus
        {
            public NamedStatus(string name) => Name = name;

            public string Name { get; }

            public ProgressStep CurrentStep => ProgressStep.Initializing;

            public int? ProgressPercentage => null;

            public override string ToString() => Name;
        }

        private sealed class RecordingStep : IStartUpStep
        {
            private readonly Action _perform;

            public RecordingStep(string description, IProgressStatus report, Action perform)
            {
                Description = description;
                Report = report;
                _perform = perform;
            }

            public string Description { get; }

            public IProgressStatus Report { get; }

            /// <summary>
            /// Runs the action synchronously, so a failure is thrown from Perform itself rather
            /// than returned as a faulted task.
            /// </summary>
            public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
            {
                _perform();
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Always returns the one Splash and keeps the initial content it was given.
        /// </summary>
        internal sealed class SplashService : ISplashScreenService
        {
            private readonly Splash _splash;

            public SplashService(Splash splash) => _splash = splash;

            public ISplashScreenWindowViewModel ShowSplashScreen(ISplashScreenContent initialContent = null, SplashScreenSettings settings = null)
            {
                _splash.CurrentContent = initialContent;
                return _splash;
            }
        }

        /// <summary>
        /// Both startup progress factories return the same Progress, so every report ends in one
        /// list; the per-app Create throws.
        /// </summary>
        internal sealed class ProgressFactory : ISplashScreenProgressViewModelFactory
        {
            private readonly Progress _progress;

            public ProgressFactory(Progress progress) => _progress = progress;

            public ISplashScreenProgressViewModel Create(ProgressInfo progressInfo, LoginMode loginMode, ILaunchable app) => throw new NotSupportedException();

            public ISplashScreenProgressViewModel CreateToolbarStartupProgress() => _progress;

            public ISplashScreenProgressViewModel CreateLiteStartupProgress() => _progress;
        }

        internal sealed class Progress : ISplashScreenProgressViewModel, ILaunchProgress
        {
            public List<IProgressStatus> Reported { get; } = new List<IProgressStatus>();

            /// <summary>
            /// Locked because reports may arrive from other threads.
            /// </summary>
            public void Report(IProgressStatus value)
            {
                lock (Reported)
                {
                    Reported.Add(value);
                }
            }

            public ILaunchProgress ProgressMediator => this;

            public int ProgressPercentage { get; set; }

            public string Status { get; set; }

            public string HintButtonText => null;

            public ICommand HintButtonCommand => null;

            public ProgressInfo ProgressInfo => null;

            public bool ShowApplicationInfo => false;

            public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction) => throw new NotSupportedException();

            public void Close()
            {
            }
        }

        internal sealed class Splash : ISplashScreenWindowViewModel
        {
            /// <summary>
            /// Backs ClosePopup through explicit add and remove so the number of subscribers can be
            /// counted.
            /// </summary>
            private Action _closePopup;

            public bool Disposed { get; private set; }

            /// <summary>
            /// The length of the invocation list, or 0 once every handler is removed and the
            /// delegate is null.
            /// </summary>
            public int ClosePopupHandlers => _closePopup?.GetInvocationList().Length ?? 0;

            public void RaiseClosePopup() => _closePopup?.Invoke();

            public event Action ClosePopup
            {
                add => _closePopup += value;
                remove => _closePopup -= value;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public event Action HidePopup;

            public event Action UnhidePopup;

            public event Action OnBringToFront;

            public IWindowContext WindowContext { get; set; }

            public ISplashScreenContent CurrentContent { get; set; }

            public string EnvironmentInfo => null;

            public ICommand CloseCommand => null;

            public ICommand HideCommand => null;

            public ICommand UnhideCommand => null;

            public string Footer { get; set; }

            public ISplashScreenWorkflow StartSplashScreenWorkflow() => throw new NotSupportedException();

            public void Close() => throw new NotSupportedException();

            public void Hide() => throw new NotSupportedException();

            public void Unhide() => throw new NotSupportedException();

            public void BringToFront() => throw new NotSupportedException();

            /// <summary>
            /// Only sets the flag the tests assert on.
            /// </summary>
            public void Dispose() => Disposed = true;
        }
    }
}
