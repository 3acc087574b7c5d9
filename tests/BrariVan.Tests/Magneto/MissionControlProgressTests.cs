/*
 * Follows entry point launch progress from mission control's Synapse ambassador factory to the
 * messages an Ambassador subscriber receives. It also covers two neighbouring parts of a launch:
 * splash screens closing per window, and the singleton launch decorator recovering from a failed
 * launch. Start wires the factory to an action host and collects every progress notification
 * message in a list. Each test then drives the observer the factory hands out and reads the list
 * in order. The Synapse client throws on any call, and dependencies these paths do not touch are
 * passed as null. ToolbarUpdaterTests.Fake builds the other collaborators, set up per member name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Tests.Foundation;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies;
using GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration.Version1;
using GarlaTro.Magneto.MissionControl.Threading;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Magneto.MissionControl.UI.Components;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Progress of an entry point launch, from mission control's ambassador factory to the
    /// messages the ambassadors receive over Synapse.
    /// </summary>
    public class MissionControlProgressTests
    {
        /// <summary>
        /// One object fills both ambassador observer roles and the timeout task factory. Create
        /// returns the task unchanged, so no timeout is added to any call.
        /// </summary>
        private sealed class Observers : IMissionControlAmbassadorObserver, IRelatedApplicationsAmbassadorObserver, ITimeoutTaskFactory
        {
            public Task OnSaveAndClose(string applicationInstanceId) => Task.FromResult(true);
            public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor) =>
                Task.FromResult(new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[0]);
            public Task OnLaunchRelatedApplication(string applicationInstanceId, string applicationIdentifier) => Task.FromResult(true);
            public Task<T> Create<T>(Task<T> task) => task;
        }

        /// <summary>The Synapse client is not used on this path; any call on it fails the test.</summary>
        private sealed class UnusedClient : RealProxy
        {
            public UnusedClient() : base(typeof(IMissionControlForAmbassador1Client)) { }
            /// <summary>
            /// Throws on every call, whatever the method.
            /// </summary>
            public override IMessage Invoke(IMessage msg) => throw new InvalidOperationException("unexpected call");
        }

        /// <summary>The launch below the singleton check: the first request fails before it returns a task.</summary>
        private sealed class FailingOnceLaunch : ILaunchEntryPointStrategy
        {
            /// <summary>
            /// Counts the requests; only the first one, at count 0, throws.
            /// </summary>
            private int _calls;

            /// <summary>
            /// The throw expression fires during the call itself, so the caller gets an exception
            /// rather than a faulted task. Later calls return a completed task holding EntryPoint.
            /// </summary>
            public Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest) =>
                _calls++ == 0 ? throw new InvalidOperationException("unknown application") : Task.FromResult(EntryPoint);
        }

        /// <summary>
        /// Entry point instance Chart-1 of application instance Charts-1, shared by every test.
        /// </summary>
        private static readonly DesktopShellApplicationEntryPointInstanceDto EntryPoint =
            new DesktopShellApplicationEntryPointInstanceDto("Chart", "Chart-1", new DesktopShellApplicationInstanceDto("Charts", "Charts-1"));

        private static (SynapseAmbassadorFactory Factory, List<EntryPointInstanceProgressNotificationMessage1> Messages) Start()
        {
            var observers = new Observers();
            // The same Observers object fills the three observer and timeout slots; nulls go where
            // these paths need nothing.
            var factory = new SynapseAmbassadorFactory(null, observers, observers, observers, null, null, TaskScheduler.Default,
                (IMissionControlForAmbassador1Client)new UnusedClient().GetTransparentProxy());
            var host = new MissionControlForAmbassador1ActionHost(new TaskFactory(TaskScheduler.Default), factory);
            var messages = new List<EntryPointInstanceProgressNotificationMessage1>();
            // Subscribing with messages.Add fills the list in the order the host publishes the
            // messages.
            host.GetEntryPointProgressNotifications1(null, null).Subscribe(messages.Add);
            return (factory, messages);
        }

        [Fact]
        public void LaunchProgressReachesTheAmbassadorsAsOneCorrelatedSequence()
        {
            var (factory, messages) = Start();

            // A user-opened launch gets an observer, and its first message is expected to be
            // Started.
            Assert.True(factory.TryCreate(new DesktopShellEntryPointLaunchingEventDto(EntryPoint, DesktopShellOpenReason.User), out var progress));
            progress.OnNext(new DesktopShellProgressDto("Loading", DesktopShellProgressKind.StepUpdated, 40));
            progress.OnNext(new DesktopShellProgressDto("Loading", DesktopShellProgressKind.StepFinished, 100));
            progress.OnCompleted();

            // Four messages: Started, one OnNext for each progress item, then OnCompleted.
            Assert.Equal(new[] { NotificationKind1.Started, NotificationKind1.OnNext, NotificationKind1.OnNext, NotificationKind1.OnCompleted },
                messages.ConvertAll(m => m.Kind).ToArray());
            // A set built from the correlation ids that has one member means all four messages
            // share the launch's id.
            Assert.Single(new HashSet<string>(messages.ConvertAll(m => m.CorrelationId.Value)));
            Assert.Equal("Chart-1", messages[0].EntryPoint.EntryPointInstanceId);
            Assert.Equal("Charts-1", messages[0].EntryPoint.Application.ApplicationInstanceId);
            // StepUpdated at 40 is expected to arrive as Updated with a 40 percent value, and
            // StepFinished as Completed.
            Assert.Equal(ProgressKind1.Updated, messages[1].Progress.Kind);
            Assert.True(messages[1].Progress.IsPercentage);
            Assert.Equal(40, messages[1].Progress.Percentage);
            Assert.Equal(ProgressKind1.Completed, messages[2].Progress.Kind);
        }

        [Fact]
        public void AFailedLaunchSendsItsErrorAndOtherLaunchesKeepReporting()
        {
            var (factory, messages) = Start();
            // Two launches of the same entry point are tracked apart; messages[0] and messages[1]
            // are their Started messages.
            factory.TryCreate(new DesktopShellEntryPointLaunchingEventDto(EntryPoint, DesktopShellOpenReason.User), out var first);
            factory.TryCreate(new DesktopShellEntryPointLaunchingEventDto(EntryPoint, DesktopShellOpenReason.User), out var second);

            first.OnError(new InvalidOperationException("launcher failed"));
            second.OnNext(new DesktopShellProgressDto("Connecting", DesktopShellProgressKind.StepStarted));

            // messages[2] is the first launch's error and messages[3] the second launch's
            // progress, each tied to its own launch by correlation id.
            Assert.Equal(NotificationKind1.OnError, messages[2].Kind);
            Assert.Equal("launcher failed", messages[2].Exception.Message);
            Assert.Equal(messages[0].CorrelationId.Value, messages[2].CorrelationId.Value);
            Assert.Equal(NotificationKind1.OnNext, messages[3].Kind);
            Assert.Equal(messages[1].CorrelationId.Value, messages[3].CorrelationId.Value);
            Assert.NotEqual(messages[0].CorrelationId.Value, messages[1].CorrelationId.Value);
            // StepStarted is built without a percentage, so the message is expected to carry none.
            Assert.False(messages[3].Progress.IsPercentage);
        }

        [Fact]
        public void LaunchesNotAskedForByTheUserAreNotTracked()
        {
            var (factory, messages) = Start();

            // A launch opened by a layout is refused: TryCreate returns false, leaves the observer
            // null and publishes nothing.
            Assert.False(factory.TryCreate(new DesktopShellEntryPointLaunchingEventDto(EntryPoint, DesktopShellOpenReason.Layout), out var progress));
            Assert.Null(progress);
            Assert.Empty(messages);
        }

        [Fact]
        public async Task EachWindowOfAnEntryPointLaunchedTwiceClosesItsOwnSplash()
        {
            var splashes = new List<ToolbarUpdaterTests.Fake<ISplashScreen>>();
            // The splash factory fake makes a new splash fake on each Create call. Each splash
            // reports the given entry point and finishes its close at once. splashes keeps them in
            // creation order.
            var controller = new SplashScreenController(
                new ToolbarUpdaterTests.Fake<IFactory<DesktopShellApplicationEntryPointInstanceDto, ISplashScreen>>().On("Create", args =>
                {
                    splashes.Add(new ToolbarUpdaterTests.Fake<ISplashScreen>().Returns("EntryPoint", args[0]).Returns("ShowWindowAndCloseSplashScreen", Task.FromResult(true)));
                    return splashes[splashes.Count - 1].Object;
                }).Object,
                new ToolbarUpdaterTests.Fake<IDelayTaskFactory>().Object,
                new ToolbarUpdaterTests.Fake<IMultiProcHostAmbassadorManager>().Returns("MultiProcHostAmbassadorInstanceDescriptor", new DesktopShellApplicationInstanceDto("Host", "Host-1")).Object,
                TaskScheduler.Default);
            // Both windows share one descriptor whose correlation id is Chart-1, the entry point
            // instance id.
            var window = new ToolbarUpdaterTests.Fake<IAmbassadorWindowComponentDescriptor>().Returns("CorrelationId", UiKey.Create("Chart-1")).Object;
            // The same entry point is launched twice, so two splashes are created.
            await controller.OnBeginLaunchEntryPointAsync(EntryPoint, DesktopShellOpenReason.User);
            await controller.OnBeginLaunchEntryPointAsync(EntryPoint, DesktopShellOpenReason.User);

            Assert.True(await controller.OnShowWindow(new ComponentKey(UiKey.Create("window-1"), "Charts-1"), window));
            Assert.True(await controller.OnShowWindow(new ComponentKey(UiKey.Create("window-2"), "Charts-1"), window));

            // Each splash is expected to be closed exactly once, one per window; two closes on one
            // splash would fail this.
            Assert.All(splashes, splash => Assert.Single(splash.Args("ShowWindowAndCloseSplashScreen")));
        }

        [Fact]
        public void ASingletonLaunchThatFailsAtOnceDoesNotHoldBackTheNextOne()
        {
            var ambassador = new ToolbarUpdaterTests.Fake<IAmbassadorControllerProxy>().Returns("ApplicationInstanceId", "Charts-1").Object;
            // The metadata fake marks the view as a singleton, and the component repository finds
            // no open component of it. Both requests therefore reach FailingOnceLaunch.
            var launches = new LaunchEntryPointStrategySingletonDecorator(
                new FailingOnceLaunch(),
                new ToolbarUpdaterTests.Fake<IAmbassadorRepository>().Returns("GetOrCreateAmbassador", ambassador).Object,
                new ToolbarUpdaterTests.Fake<IMetadataRepository>()
                    .Returns("IsSingletonEntryPointView", true)
                    .Returns("GetEntryPointViewFactoryKey", UiKey.Create("chart-view")).Object,
                new ToolbarUpdaterTests.Fake<IUiComponentRepository>().Returns("GetComponentsByFactoryKey", new IComponent[0]).Object,
                new ToolbarUpdaterTests.Fake<ISplashScreenController>().Object,
                TaskScheduler.Default);
            var request = new DesktopShellEntryPointLaunchRequestDto(EntryPoint.ApplicationEntryPoint, "launch-1", false);

            // The first request's exception escapes ExecuteAsync itself. The lambda discards the
            // task so that Record.Exception sees the throw.
            Assert.IsType<InvalidOperationException>(Record.Exception(() => { launches.ExecuteAsync(request); }));

            // If the failed launch were left pending, the singleton check would keep this request
            // waiting, and the five-second Wait would return false.
            Assert.True(launches.ExecuteAsync(request).Wait(TimeSpan.FromSeconds(5)), "the second launch waits for the failed one");
        }
    }
}
