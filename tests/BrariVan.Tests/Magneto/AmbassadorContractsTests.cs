// The ambassador's WCF contract (058) and its service (039), and the progress notifications (058).
// NetNamedPipe duplex does not run under Mono, so the service is called as WCF's APM dispatcher
// calls it: Begin, then End in the callback.
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;
using GarlaTro.Magneto.Ambassador.Wcf;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Runs MagnetoAmbassadorService against a controller that either records launches or fails
    /// them, and drives each notification type through a visitor.
    /// </summary>
    public class AmbassadorContractsTests
    {
        /// <summary>
        /// Implements only the two OpenViewFromEntryPointAsync overloads and routes both into the
        /// Open delegate each test sets; the two-argument overload passes a null state. Every other
        /// member throws, so a test fails loudly if the service touches one of them.
        /// </summary>
        private sealed class Controller : IAmbassadorController
        {
            public Func<UiKey, UiKey, string, Task<UiKey>> Open;

            public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId)
                => Open(entryPointComponentKey, correlationId, null);

            public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerState)
                => Open(entryPointComponentKey, correlationId, serializedInnerState);

            public Task<bool> BringToFront(UiKey componentKey) => throw new NotSupportedException();
            public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components) => throw new NotSupportedException();
            public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync() => throw new NotSupportedException();
            public Task ShutdownApplicationAsync() => throw new NotSupportedException();
        }

        /// <summary>
        /// Calls the service as an asynchronous-pattern pair: Begin with a callback that calls End
        /// and moves its result or exception into a TaskCompletionSource. The ten-second bound
        /// makes a callback that never fires fail the test instead of hanging it. Reading Result
        /// rethrows an End failure wrapped in an AggregateException.
        /// </summary>
        private static UiKey Launch(IMagnetoAmbassadorService service, LaunchEntryPointDto dto)
        {
            var done = new TaskCompletionSource<UiKey>();
            service.BeginLaunchEntryPointAsync(dto, ar =>
            {
                try { done.SetResult(service.EndLaunchEntryPointAsync(ar)); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)));
            return done.Task.Result;
        }

        [Fact]
        public void LaunchThroughTheWcfContractOpensTheEntryPoint()
        {
            // Builds the WCF contract description from the interface and the service type. The
            // BeginMethod check confirms LaunchEntryPointAsync is exposed as an
            // asynchronous-pattern operation.
            var contract = ContractDescription.GetContract(typeof(IMagnetoAmbassadorService), typeof(MagnetoAmbassadorService));
            Assert.Contains(contract.Operations, o => o.Name == "IsAvailable");
            Assert.Contains(contract.Operations, o => o.Name == "LaunchEntryPointAsync" && o.BeginMethod != null);

            var seen = new List<string>();
            var controller = new Controller
            {
                Open = (ep, id, state) => { seen.Add(ep + "|" + id + "|" + state); return Task.FromResult(UiKey.Create("view-7")); },
            };
            IMagnetoAmbassadorService service = new MagnetoAmbassadorService(controller, TaskScheduler.Default);

            var view = Launch(service, new LaunchEntryPointDto
            {
                EntryPointKey = UiKey.Create("ep"),
                EntryPointInstanceId = UiKey.Create("inst"),
                SerializedInnerState = "{}",
            });

            Assert.Equal(UiKey.Create("view-7"), view);
            // The instance id arrives as the correlation id and the serialized state is passed
            // through, so the three-argument overload was the one called.
            Assert.Equal(new[] { UiKey.Create("ep") + "|" + UiKey.Create("inst") + "|{}" }, seen);
            Assert.True(service.IsAvailable());
        }

        [Fact]
        public void FailedLaunchReachesTheCallerAsAFault()
        {
            var controller = new Controller
            {
                Open = (ep, id, state) => Task.Run(new Func<UiKey>(() => throw new InvalidOperationException("no such entry point"))),
            };
            IMagnetoAmbassadorService service = new MagnetoAmbassadorService(controller, TaskScheduler.Default);

            var error = Assert.ThrowsAny<Exception>(() => Launch(service, new LaunchEntryPointDto { EntryPointKey = UiKey.Create("ep") }));

            // Unwraps however many AggregateException layers End and the Result read add, down to
            // the controller's own exception.
            var inner = error;
            while (inner is AggregateException) inner = inner.InnerException;
            Assert.IsType<InvalidOperationException>(inner);
        }

        /// <summary>
        /// Each Visit overload appends its own tag, so the recorded order shows which overload each
        /// notification's Accept chose.
        /// </summary>
        private sealed class Recorder : IProgressNotificationVisitor<string, ProgressReport>
        {
            public readonly List<string> Seen = new List<string>();
            public void Visit(OnStartedNotification<string, ProgressReport> n) => Seen.Add("started " + n.Subject);
            public void Visit(OnNextNotification<string, ProgressReport> n) => Seen.Add("next");
            public void Visit(OnErrorNotification<string, ProgressReport> n) => Seen.Add("error " + n.Exception.Message);
            public void Visit(OnCompletedNotification<string, ProgressReport> n) => Seen.Add("completed");
        }

        [Fact]
        public void ProgressNotificationsReachTheirOwnVisit()
        {
            var id = UiKey.Create("seq");
            var sequence = new BaseNotification<string, ProgressReport>[]
            {
                new OnStartedNotification<string, ProgressReport>("app", id),
                new OnNextNotification<string, ProgressReport>(null, id),
                new OnErrorNotification<string, ProgressReport>(new TimeoutException("late"), id),
                new OnCompletedNotification<string, ProgressReport>(id),
            };
            var recorder = new Recorder();

            foreach (var notification in sequence)
            {
                // Every notification kind exposes the id it was built with as its sequence
                // correlation id.
                Assert.Equal(id, notification.NotificationSequenceCorrelationId);
                notification.Accept(recorder);
            }

            // The OnNext notification was built with a null report and still dispatches. The error
            // entry carries the exception's message.
            Assert.Equal(new[] { "started app", "next", "error late", "completed" }, recorder.Seen);
        }
    }
}
