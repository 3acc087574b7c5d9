/*
 * Tests SynapseAmbassadorObserver against two RealProxy fakes. Client answers only the getter that
 * returns the mission control proxy. MissionControl records every call's method name and first
 * argument and answers each call by name: Connect2 completes or faults according to
 * ConnectFailure, the progress stream is backed by a Subject the test pushes messages into, and
 * every other call succeeds at once. From the recorded calls the tests check that the observer
 * connects before anything else, what it sends, and how incoming progress messages become
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.Magneto.Ambassador.Synapse;
using Xunit;
using AmbassadorUiKey = GarlaTro.Magneto.Ambassador.UiKeyMessage1;
using AmbassadorVoid = GarlaTro.Magneto.Ambassador.VoidMessage1;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// The ambassador's side of the Synapse link to mission control: what it reports and the
    /// launch progress it receives.
    /// </summary>
    public class AmbassadorSynapseObserverTests
    {
        /// <summary>Mission control as the ambassador's proxy sees it: records each call.</summary>
        private sealed class MissionControl : RealProxy
        {
            /// <summary>
            /// Method names in call order. They are guarded by the lock in Invoke because the
            /// observer may call from pool threads, as the progress test notes.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Holds each call's first argument, or null for a call without arguments, at the same
            /// index as its name in Calls.
            /// </summary>
            public readonly List<object> Messages = new List<object>();
            public readonly Subject<EntryPointInstanceProgressNotificationMessage1> Progress = new Subject<EntryPointInstanceProgressNotificationMessage1>();
            /// <summary>
            /// Set when the observer subscribes to the progress stream, so a test can wait for it
            /// before pushing; a Subject drops values pushed before anyone subscribes.
            /// </summary>
            public readonly ManualResetEventSlim ProgressSubscribed = new ManualResetEventSlim();
            /// <summary>
            /// When set, Connect2 answers with a task faulted with this exception instead of a
            /// completed one.
            /// </summary>
            public Exception ConnectFailure;

            /// <summary>
            /// The transparent proxy made from this object implements
            /// IMissionControlForAmbassador1Proxy, and every call on that proxy reaches Invoke.
            /// </summary>
            public MissionControl() : base(typeof(IMissionControlForAmbassador1Proxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                lock (Calls)
                {
                    Calls.Add(call.MethodName);
                    Messages.Add(call.ArgCount > 0 ? call.Args[0] : null);
                }
                object result;
                switch (call.MethodName)
                {
                    case "Connect2":
                        var connect = new TaskCompletionSource<AmbassadorVoid>();
                        if (ConnectFailure != null) connect.SetException(ConnectFailure); else connect.SetResult(AmbassadorVoid.Instance);
                        result = connect.Task;
                        break;
                    case "GetEntryPointProgressNotifications1":
                        // Observable.Create defers the subscription to Progress until the observer
                        // subscribes, and signals ProgressSubscribed at that moment.
                        result = Observable.Create<EntryPointInstanceProgressNotificationMessage1>(o =>
                        {
                            var subscription = Progress.Subscribe(o);
                            ProgressSubscribed.Set();
                            return subscription;
                        });
                        break;
                    default:
                        result = Task.FromResult(AmbassadorVoid.Instance);
                        break;
                }
                // Wraps the chosen return value in a ReturnMessage with no out arguments, which
                // the transparent proxy hands back as the method's result.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Answers only the getter of the mission control property and throws on any other call, so
        /// fetching that proxy is the observer's only use of the client.
        /// </summary>
        private sealed class Client : RealProxy
        {
            private readonly object _missionControl;
            public Client(object missionControl) : base(typeof(IAmbassador1Client)) { _missionControl = missionControl; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != "get_MissionControlForAmbassador1") throw new InvalidOperationException("unexpected call " + call.MethodName);
                return new ReturnMessage(_missionControl, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class Strategy : IExceptionHandlingStrategy
        {
            public readonly List<Exception> Errors = new List<Exception>();
            /// <summary>
            /// Returns true, so every error counts as handled, and records it for the tests.
            /// </summary>
            public bool HandleError(Exception error) { Errors.Add(error); return true; }
            public void HandleOrRethrow(Exception error) => Errors.Add(error);
        }

        private readonly MissionControl _missionControl = new MissionControl();
        private readonly Strategy _strategy = new Strategy();

        /// <summary>
        /// Nests the two transparent proxies: the client proxy's property returns the mission
        /// control proxy, whose calls are all recorded in _missionControl.
        /// </summary>
        private SynapseAmbassadorObserver Create(Container<string> ambassadorId) =>
            new SynapseAmbassadorObserver((IAmbassador1Client)new Client(_missionControl.GetTransparentProxy()).GetTransparentProxy(),
                ambassadorId, _strategy, TaskScheduler.Default);

        [Fact]
        public void ConnectsWithItsIdThenReportsTheComponentsItOpensAndCloses()
        {
            var observer = Create(new Container<string>("Charts-1"));
            // The positional keys include the component key c1 and the region desktop checked
            // below, and the final true comes back as IsRestoredFromLayout.
            var component = new AmbassadorComponentDescriptor(UiKey.Create("c1"), UiKey.Create("f1"), UiKey.Create("desktop"), UiKey.Empty, UiKey.Create("k1"), UiKey.Create("root"), true);

            observer.OnOpenComponentAsync(component).Wait();
            observer.OnCloseComponentAsync(UiKey.Create("c1")).Wait();

            // Connect2 comes first although the test never asks to connect, so the observer
            // connects itself before sending its first report.
            Assert.Equal(new[] { "Connect2", "OnOpenComponent2", "OnCloseComponent1" }, _missionControl.Calls);
            var connect = (ApplicationMessage2)_missionControl.Messages[0];
            Assert.True(connect.HasApplicationInstanceId);
            Assert.Equal("Charts-1", connect.ApplicationInstanceId);
            // The connect message carries the given instance id and this process's id.
            Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, connect.ProcessId);
            var opened = (ComponentMessage2)_missionControl.Messages[1];
            Assert.Equal("c1", opened.ComponentKey.Value);
            Assert.Equal("desktop", opened.RegionKey.Value);
            Assert.True(opened.IsRestoredFromLayout);
            Assert.Equal("c1", ((AmbassadorUiKey)_missionControl.Messages[2]).Value);
            Assert.Empty(_strategy.Errors);
        }

        [Fact]
        public void WithoutAConnectionNothingIsSentAndTheStrategyHearsOfIt()
        {
            _missionControl.ConnectFailure = new TimeoutException("mission control is not there");
            // A default Container is passed, which shows up as a connect message with no
            // application instance id.
            var observer = Create(default(Container<string>));

            // Closing the component waits on the failed connection. The failure surfaces wrapped
            // by Wait, OnCloseComponent1 is never sent, and the strategy receives an error.
            Assert.Throws<AggregateException>(() => observer.OnCloseComponentAsync(UiKey.Create("c1")).Wait());

            Assert.Equal(new[] { "Connect2" }, _missionControl.Calls);
            Assert.False(((ApplicationMessage2)_missionControl.Messages[0]).HasApplicationInstanceId);
            Assert.NotEmpty(_strategy.Errors);
        }

        [Fact]
        public void LaunchProgressFromMissionControlArrivesAsNotifications()
        {
            var observer = Create(new Container<string>("Charts-1"));
            var received = new List<BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>>();
            observer.OnGetEntryPointProgressNotifications().Subscribe(received.Add);
            // The stream is asked for once the connection is made, which happens on the pool.
            Assert.True(_missionControl.ProgressSubscribed.Wait(TimeSpan.FromSeconds(10)));
            var key = AmbassadorUiKey.NewBuilder().SetValue("launch-7").Build();
            var entryPoint = EntryPointInstanceMessage1.NewBuilder()
                .SetEntryPointId(AmbassadorUiKey.NewBuilder().SetValue("Chart").Build())
                .SetEntryPointInstanceId("Chart-1")
                .SetApplication(ApplicationInstanceMessage1.NewBuilder().SetApplicationId("Charts").SetApplicationInstanceId("Charts-1").Build())
                .Build();

            // Started carries the entry point, whose application instance id and entry point id
            // make up the notification's subject.
            _missionControl.Progress.OnNext(EntryPointInstanceProgressNotificationMessage1.NewBuilder().SetKind(NotificationKind1.Started).SetCorrelationId(key).SetEntryPoint(entryPoint).Build());
            // An Updated progress at 40 percent becomes an OnNext notification whose report keeps
            // that kind and percentage.
            _missionControl.Progress.OnNext(EntryPointInstanceProgressNotificationMessage1.NewBuilder().SetKind(NotificationKind1.OnNext).SetCorrelationId(key)
                .SetProgress(ProgressMessage1.NewBuilder().SetKind(ProgressKind1.Updated).SetMessage("Loading").SetIsPercentage(true).SetPercentage(40).Build()).Build());
            // An error message becomes an OnError notification whose exception has the same
            // message.
            _missionControl.Progress.OnNext(EntryPointInstanceProgressNotificationMessage1.NewBuilder().SetKind(NotificationKind1.OnError).SetCorrelationId(key)
                .SetException(ExceptionMessage1.NewBuilder().SetMessage("launcher failed").SetStackTrace(string.Empty).Build()).Build());

            // The pushes are followed by reads of received with no wait, so these notifications
            // are expected to arrive before each OnNext returns.
            var started = Assert.IsType<OnStartedNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>>(received[0]);
            Assert.Equal("Charts-1", started.Subject.Application.ApplicationInstanceId);
            Assert.Equal(UiKey.Create("Chart"), started.Subject.EntryPoint.EntryPointId);
            var next = Assert.IsType<OnNextNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>>(received[1]);
            Assert.Equal(ProgressKind.Updated, next.ProgressReport.Kind);
            Assert.Equal(40, next.ProgressReport.Percentage);
            var error = Assert.IsType<OnErrorNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>>(received[2]);
            Assert.Equal("launcher failed", error.Exception.Message);
            // The correlation key set on every message becomes each notification's sequence
            // correlation id.
            Assert.All(received, n => Assert.Equal(UiKey.Create("launch-7"), n.NotificationSequenceCorrelationId));
        }
    }
}
