/*
 * Builds one Autofac container per test from the standard foundation module and the data access
 * module, then resolves its services and checks what they do. A feature-flag client stub replaces
 * the real one; it finds no flags anywhere, and the safe-mode test relies on that. The proxy test
 * changes the process-wide WebRequest.DefaultWebProxy, so the constructor's field keeps the
 * earlier value and Dispose puts it back. Dispose restores the proxy first and only then disposes
 * the container.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.DataAccess;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The foundation services as FoundationAutofacModule_Standard registers them for the Toolbar,
    // Lite and the hosts, with 078's data access module beside it as the Toolbar loads it.
    public class FoundationServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test gets its own
        /// container and its own singletons.
        /// </summary>
        private readonly IContainer _container;
        /// <summary>
        /// Captured when the instance is created, before Configure can replace the process-wide
        /// default proxy, so Dispose can restore it for the other tests running in the same
        /// process.
        /// </summary>
        private readonly IWebProxy _defaultProxy = WebRequest.DefaultWebProxy;

        public FoundationServicesTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new FoundationAutofacModule_Standard(typeof(FoundationServicesTests).Assembly));
            builder.RegisterModule<DataAccessAutofacModule>();
            // Registered after both modules so that, under Autofac's last-registration-wins
            // default, this stub is what IFeatureFlagServiceClient resolves to.
            builder.RegisterInstance(new NoFlags()).As<IFeatureFlagServiceClient>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            // Put back even when the test never touched the proxy; assigning the value it already
            // had changes nothing.
            WebRequest.DefaultWebProxy = _defaultProxy;
            _container.Dispose();
        }

        /// <summary>
        /// The server fetch always answers FeatureFlagResponse.Failed, saving does nothing and the
        /// local cache returns null, so no source ever yields flags.
        /// </summary>
        private sealed class NoFlags : IFeatureFlagServiceClient
        {
            public Task<FeatureFlagResponse> GetFeatureFlags(DateTimeOffset? modifiedSince = null, string eTag = null) => Task.FromResult(FeatureFlagResponse.Failed);
            public Task SaveFeatureFlagLocalStorage(FeatureFlagResponse featureFlagResponse) => Task.CompletedTask;
            public Task<FeatureFlagResponse> LoadFeatureFlagsFromLocalStorageSafe() => Task.FromResult<FeatureFlagResponse>(null);
        }

        [Fact]
        public void The_proxy_settings_applied_at_startup_are_the_ones_the_session_reports()
        {
            var provider = _container.Resolve<IProxySettingsProvider>();
            // Before Configure is called, the provider reports the System proxy type.
            Assert.Equal(ProxySettingsType.System, provider.ProxySettings.Type);

            // Direct connection, so the HTTP tests running beside this one are not sent to a proxy.
            _container.Resolve<IProxyConfigurator>().Configure(ProxySettings.None);

            // Same, not Equal: the provider must hand back the very instance that was passed to
            // Configure.
            Assert.Same(ProxySettings.None, _container.Resolve<IProxySettingsProvider>().ProxySettings);
            // The cast expects Configure to have installed a WebProxy; a null Address on it means
            // requests go straight out.
            Assert.Null(((WebProxy)WebRequest.DefaultWebProxy).Address);
        }

        [Fact]
        public void The_thread_pool_scheduler_moves_work_off_the_caller_and_immediate_keeps_it()
        {
            var schedulers = _container.Resolve<ISchedulerProvider>();
            var caller = Thread.CurrentThread.ManagedThreadId;

            // ObserveOn moves the Select onto the pool, and ToTask completes with the single value
            // that Select produces.
            var pooled = Observable.Return(0).ObserveOn(schedulers.ThreadPool).Select(_ => Thread.CurrentThread.ManagedThreadId).ToTask();
            // The wait is bounded, so a scheduler that never runs the work fails the test after 10
            // seconds instead of hanging it.
            Assert.True(pooled.Wait(TimeSpan.FromSeconds(10)));
            Assert.NotEqual(caller, pooled.Result);

            var inline = -1;
            // Immediate runs the action before Schedule returns, so inline already holds the
            // thread id at the next line; the -1 would remain if it did not.
            schedulers.Immediate.Schedule(() => inline = Thread.CurrentThread.ManagedThreadId);
            Assert.Equal(caller, inline);
        }

        [Fact]
        public async Task A_started_process_reports_its_exit_code_and_the_current_one_is_this_process()
        {
            var processes = _container.Resolve<IProcessFactory>();

            // UseShellExecute is false, so /bin/sh is started directly, and the "exit 3" it runs
            // becomes the process's exit code.
            using (var process = await processes.StartAsync(new ProcessStartInfo("/bin/sh", "-c \"exit 3\"") { UseShellExecute = false }))
            {
                // WaitForExit completes with the exit code, which here is 3.
                Assert.Equal(3, await process.WaitForExit());
            }

            // The wrapper for the running process is disposable, so it is released through using
            // like a started process.
            using (var current = processes.GetCurrent())
            {
                Assert.Equal(Process.GetCurrentProcess().Id, current.Id);
            }
        }

        [Fact]
        public async Task The_feature_flag_manager_turns_safe_mode_on_in_the_programs_context_when_no_flags_are_found()
        {
            var manager = _container.Resolve<IPersonalFeatureFlagManager>();

            // Initialize must complete before the context is read: the stub answers Failed from
            // the server and null from local storage.
            await manager.Initialize();

            // The context is resolved from the same container, so this only passes if the manager
            // and this call get the same context instance.
            Assert.True(_container.Resolve<IToolbarContext>().IsToolbarSafeModeOn);
        }
    }
}
