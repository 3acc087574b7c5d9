/*
 * Runs the IPC checker's host and client roles inside one test process, each built from the
 * container IpcCheckerContainerBuilder produces. The host's parameters are turned into a command
 * line and parsed back as the client's, the same way a launched client process would receive them.
 * The host's check is started first and the client launched second, so the host is already waiting
 * when the client signals. A second test runs the host with no client and a short cancellation to
 * show that a failure is reported as a result rather than thrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.IpcChecker;
using BrariVan.Toolbar.IpcChecker.IpcChecks;
using Xunit;

namespace BrariVan.Tests.IpcChecker
{
    /// <summary>
    /// The checker's host and client roles through the container Program builds, in one process:
    /// named wait handles don't cross processes under Mono, and its pipes lack message mode.
    /// </summary>
    public class IpcCheckerTests
    {
        /// <summary>The arguments the host hands its client, as the started process receives them.</summary>
        private static string[] ClientArguments(CheckIpcParams hostParams)
        {
            // Splits the command line on spaces and strips the quotes a shell would remove, so the
            // client parses what a started process would see.
            return hostParams.ToCommandLineArguments()
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(argument => argument.Replace("\"", string.Empty))
                .ToArray();
        }

        [Fact]
        public async Task The_host_checker_receives_the_client_checkers_signal()
        {
            using (var container = new IpcCheckerContainerBuilder().Build())
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            {
                // /EventWaitHandleName=on enables only the event-wait-handle check, which is why
                // exactly one result is expected.
                var hostParams = CheckIpcParams.FromCommandLineArguments(new[] { "/EmulateHost", "/EventWaitHandleName=on" });
                using (var host = await container.Resolve<IIpcCheckersFactory>().CreateHostIpcCheckerForExistingParams(hostParams))
                using (var client = container.Resolve<IClientIpcCheckerFactory>().CreateClientIpcChecker(CheckIpcParams.FromCommandLineArguments(ClientArguments(hostParams))))
                {
                    // Not awaited here: the check must be pending before the client launches, or
                    // the client's signal could come before the host is waiting for it.
                    var results = host.PerformCheck(timeout.Token);
                    await client.Launch(timeout.Token);

                    // Each result pairs a check name with its outcome text.
                    Assert.Equal(new[] { Tuple.Create("event_wait_handle", "Success") }, await results);
                }
            }
        }

        [Fact]
        public async Task A_check_whose_client_never_answers_reports_its_exception_as_its_result()
        {
            using (var container = new IpcCheckerContainerBuilder().Build())
            using (var timeout = new CancellationTokenSource(TimeSpan.FromMilliseconds(300)))
            {
                // No /EmulateHost and no client, so only the 300 ms cancellation ends the wait.
                var hostParams = CheckIpcParams.FromCommandLineArguments(new[] { "/EventWaitHandleName=on" });
                using (var host = await container.Resolve<IIpcCheckersFactory>().CreateHostIpcCheckerForExistingParams(hostParams))
                {
                    // PerformCheck completes normally even when its check fails; the failure
                    // appears in the result.
                    var result = Assert.Single(await host.PerformCheck(timeout.Token));

                    Assert.Equal("event_wait_handle", result.Item1);
                    // The outcome text holds the exception, and the test expects it to mention
                    // cancellation.
                    Assert.Contains("Canceled", result.Item2);
                }
            }
        }
    }
}
