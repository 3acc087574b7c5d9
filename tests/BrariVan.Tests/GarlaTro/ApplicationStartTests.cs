/*
 * Starts the prerequisite repository through the real bootstrapper with small test modules and
 * checks what it resolves. This covers core prerequisites, permission-gated values, singletons and
 * factories, fault reporting, the ordered metadata batch, and full logging. Other tests go below
 * the bootstrapper, to the metadata loader, resolution scopes, and the provider proxy and
 * aggregator. RecordingStrategy collects errors the framework hands to its exception strategy.
 * Because some of this work finishes on background tasks, several tests poll in bounded loops with
 * short sleeps instead of asserting at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Core.MetadataExtractors;
using GarlaTro.Core.MetadataLoaders;
using GarlaTro.Core.Providers;
using GarlaTro.Core.Providers.PrerequisiteProviderFactories;
using Xunit;

namespace BrariVan.Tests.GarlaTro
{
    /// <summary>A type that a module registers for its factory to build.</summary>
    public sealed class RepositoryClient
    {
        /// <summary>
        /// The factory test checks that the repository handed in here is the started repository
        /// itself.
        /// </summary>
        public RepositoryClient(IPrerequisiteRepository repository)
        {
            Repository = repository;
        }

        public IPrerequisiteRepository Repository { get; }
    }

    public class ApplicationStartTests
    {
        /// <summary>
        /// Both members store the error under a lock, because errors may arrive from several
        /// threads. HandleError always returns true, and HandleOrRethrow never rethrows, so the
        /// test keeps running and can inspect Errors.
        /// </summary>
        internal sealed class RecordingStrategy : IExceptionHandlingStrategy
        {
            public readonly List<Exception> Errors = new List<Exception>();

            public bool HandleError(Exception error)
            {
                lock (Errors) Errors.Add(error);
                return true;
            }

            public void HandleOrRethrow(Exception error)
            {
                lock (Errors) Errors.Add(error);
            }
        }

        // A module as an application lists it: values behind permissions, one permission granted, one refused.
        private sealed class GreetingModule : BaseRegistrationMetadataProvider
        {
            public static readonly Permission<string> Granted = new Permission<string>("granted");
            public static readonly Permission<string> Refused = new Permission<string>("refused");
            public static readonly KeyedPrerequisite<string, string> Greeting = new KeyedPrerequisite<string, string>("greeting");
            public static readonly KeyedPrerequisite<string, string> Secret = new KeyedPrerequisite<string, string>("secret");
            public static readonly KeyedPrerequisite<string, string> Missing = new KeyedPrerequisite<string, string>("missing");
            public static readonly KeyedPrerequisite<string, string> Broken = new KeyedPrerequisite<string, string>("broken");
            public static readonly KeyedPrerequisite<string, List<string>> Shared = new KeyedPrerequisite<string, List<string>>("shared");

            protected override void Initialize()
            {
                // Each permission is handled by a bool singleton; the tests show GetIsPermitted
                // follows that value, true for Granted and false for Refused.
                RegisterSingleton(() => true).Handles(Granted);
                RegisterSingleton(() => false).Handles(Refused);
                // Greeting requires Granted, so it resolves; Secret requires Refused, so it is
                // registered but not permitted.
                RegisterSingleton(() => "hello").Handles(Greeting).Requires(Granted);
                RegisterSingleton(() => "secret").Handles(Secret).Requires(Refused);
                // Broken's factory throws every time it runs; Missing is never registered at all.
                RegisterSingleton<string>(() => throw new InvalidOperationException("cannot build")).Handles(Broken);
                // Every run of this factory gives a new list, so getting the same instance from
                // two lookups proves it was built only once.
                RegisterSingleton(() => new List<string>()).Handles(Shared);
            }
        }

        private sealed class ClientModule : BaseRegistrationMetadataProvider
        {
            /// <summary>
            /// This key resolves to a factory of RepositoryClient rather than to an instance.
            /// </summary>
            public static readonly KeyedPrerequisite<string, IFactory<RepositoryClient>> Clients = new KeyedPrerequisite<string, IFactory<RepositoryClient>>("clients");

            protected override void Initialize()
            {
                // Registered without a factory delegate; the factory test shows each instance gets
                // the repository through its constructor.
                Register<RepositoryClient>().Handles(Clients);
            }
        }

        /// <summary>
        /// The one strategy object fills both strategy parameters. There are no application
        /// descriptors, only the given providers. fullLog is optional and enables full logging only
        /// when non-null.
        /// </summary>
        internal static IPrerequisiteRepository Start(RecordingStrategy strategy, Func<Stream> fullLog, params IMetadataProvider[] providers)
        {
            var bootstrapper = new PrerequisiteRepositoryBootstrapper(strategy, strategy, TaskScheduler.Default);
            if (fullLog != null)
            {
                bootstrapper.EnableFullLogging(fullLog);
            }

            var run = bootstrapper.RunAsync(new IApplicationDescriptor[0], providers);
            // Wait returns false when the 20 seconds run out; a faulted start throws from Wait
            // instead.
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the application start did not finish");
            return run.Result;
        }

        [Fact]
        public void Start_resolves_core_and_module_prerequisites_under_their_permissions()
        {
            var strategy = new RecordingStrategy();
            var repository = Start(strategy, null, new GreetingModule());

            // Scheduler and Repository resolve although no module registers them, and the
            // repository resolves to itself.
            Assert.Same(TaskScheduler.Default, repository.GetValue(WellKnownCorePrerequisites.Scheduler));
            Assert.Same(repository, repository.GetValue(WellKnownCorePrerequisites.Repository));
            Assert.True(repository.GetIsPermitted(GreetingModule.Granted));
            Assert.False(repository.GetIsPermitted(GreetingModule.Refused));
            // The async and sync lookups must agree.
            Assert.Equal("hello", repository.GetValueAsync(GreetingModule.Greeting).Result);
            Assert.Equal("hello", repository.GetValue(GreetingModule.Greeting));
            // A value behind a refused permission still counts as registered; only a key with no
            // registration reports false.
            Assert.True(repository.IsRegistered(GreetingModule.Secret));
            Assert.False(repository.IsRegistered(GreetingModule.Missing));
        }

        [Fact]
        public void A_value_behind_a_refused_permission_or_without_provider_is_not_given()
        {
            var strategy = new RecordingStrategy();
            var repository = Start(strategy, null, new GreetingModule());

            Assert.False(repository.GetIsPermitted(GreetingModule.Secret));
            // Both lookups must throw; the exception type is not pinned down.
            Assert.ThrowsAny<Exception>(() => repository.GetValue(GreetingModule.Secret));
            Assert.ThrowsAny<Exception>(() => repository.GetValue(GreetingModule.Missing));
        }

        [Fact]
        public void A_singleton_is_built_once_and_a_failing_provider_reaches_the_exception_strategy()
        {
            var strategy = new RecordingStrategy();
            var repository = Start(strategy, null, new GreetingModule());

            // The sync and async lookups give the same singleton instance.
            Assert.Same(repository.GetValue(GreetingModule.Shared), repository.GetValueAsync(GreetingModule.Shared).Result);
            Assert.ThrowsAny<Exception>(() => repository.GetValue(GreetingModule.Broken));
            // The failed construction is reported as a fault for Broken only; Greeting stays
            // unfaulted.
            Assert.True(repository.GetIsFaultedAsync(GreetingModule.Broken).Result);
            Assert.False(repository.GetIsFaultedAsync(GreetingModule.Greeting).Result);

            // The error may reach the strategy later, so the loop polls up to 50 times 50 ms,
            // about 2.5 seconds.
            for (int i = 0; i < 50 && !HasError(strategy, "cannot build"); i++)
            {
                Thread.Sleep(50);
            }

            Assert.True(HasError(strategy, "cannot build"));
        }

        [Fact]
        public void A_registered_type_is_built_by_its_factory_each_time_it_is_asked_for()
        {
            var repository = Start(new RecordingStrategy(), null, new ClientModule());
            var factory = repository.GetValue(ClientModule.Clients);

            for (var i = 0; i < 3; i++)
            {
                // Asked three times, the factory gives each client the started repository.
                Assert.Same(repository, factory.Create().Repository);
            }
        }

        /// <summary>
        /// Walks each recorded error and its InnerException chain, since the original exception may
        /// arrive wrapped. It uses the same lock the strategy writes under.
        /// </summary>
        private static bool HasError(RecordingStrategy strategy, string message)
        {
            lock (strategy.Errors)
            {
                foreach (var error in strategy.Errors)
                {
                    for (var e = error; e != null; e = e.InnerException)
                    {
                        if (e.Message.Contains(message)) return true;
                    }
                }
            }

            return false;
        }

        [Fact]
        public void The_metadata_read_at_start_is_handed_on_as_one_ordered_batch()
        {
            var repository = Start(new RecordingStrategy(), null, new GreetingModule());
            var batches = new List<IEnumerable<BaseMetadata>>();

            // The subscription is disposed once a batch has arrived or after 100 polls of 50 ms,
            // about five seconds.
            using (repository.GetValue(WellKnownCorePrerequisites.MetadataBatch).Subscribe(batch => { lock (batches) batches.Add(batch); }))
            {
                for (int i = 0; i < 100 && Count(batches) == 0; i++)
                {
                    Thread.Sleep(50);
                }
            }

            Assert.NotEqual(0, Count(batches));
            var providers = new List<string>();
            lock (batches)
            {
                foreach (var metadata in batches[0])
                {
                    if (metadata is PrerequisiteProviderMetadata provider)
                    {
                        // Each provider entry becomes the comma-joined names of its prerequisites,
                        // so the test can find one by substring.
                        providers.Add(string.Join(",", provider.Prerequisites));
                    }
                }
            }

            // The core provider is read first, so its registrations come before the module's.
            int repositoryIndex = providers.FindIndex(p => p.Contains("IPrerequisiteRepository"));
            int greetingIndex = providers.FindIndex(p => p.Contains("greeting"));
            // On failure, the message lists every provider entry in batch order.
            Assert.True(repositoryIndex >= 0 && greetingIndex > repositoryIndex, string.Join(" | ", providers));
        }

        private static int Count(List<IEnumerable<BaseMetadata>> batches)
        {
            // Locks because the subscriber adds batches from another thread.
            lock (batches) return batches.Count;
        }

        [Fact]
        public void Loading_metadata_for_no_applications_finishes()
        {
            // The loader runs over a null repository; an empty descriptor list must still finish
            // within 20 seconds rather than wait forever.
            var loader = new MetadataLoader(NullPrerequisiteRepository.Default, new ExtractorMetadataReader(TaskScheduler.Default), TaskScheduler.Default);

            Assert.True(loader.LoadMetadataAsync(new IApplicationDescriptor[0]).Wait(TimeSpan.FromSeconds(20)), "the load did not finish");
        }

        [Fact]
        public void A_default_scope_begun_inside_another_scope_is_searched_first()
        {
            // Two independent scopes; the inner scope's own context for the empty key is fetched
            // before any scope is begun.
            var outer = new ResolutionContextScope();
            var inner = new ResolutionContextScope();
            inner.TryGetContext(InstanceContextKey.Empty, out IResolutionContext own);

            // The outer scope is begun first and the inner default scope inside it; the usings end
            // them in reverse order.
            using (outer.BeginScope())
            using (inner.BeginDefaultScope())
            {
                // The default factory captures the active scopes, and the lookup must find the
                // inner scope's context ahead of the outer one.
                Assert.True(InstanceContextFactory.Default.CaptureScope().TryGetContext(InstanceContextKey.Empty, out IResolutionContext found));
                Assert.Same(own, found);
            }
        }

        // A provider that throws at once instead of returning a faulted task.
        private sealed class ThrowingProvider : IPrerequisiteProviderDecorator
        {
            /// <summary>
            /// Every member throws synchronously, instead of returning a faulted task.
            /// </summary>
            public bool GetIsFaulted(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public bool GetIsPermitted(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public IObservable<bool> ObservePermission(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public T GetValue<T>(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
            public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite) => throw new InvalidOperationException("provider broke");
        }

        [Fact]
        public void A_value_asked_for_before_its_provider_arrives_fails_when_the_provider_task_or_the_provider_fails()
        {
            // The request for Greeting is made before any provider exists. Then a failed provider
            // task is registered, and the proxy is completed.
            var proxy = new PrerequisiteProviderDecoratorFactory(TaskScheduler.Default, CancellationToken.None).CreateProxy(GreetingModule.Greeting);
            var missing = proxy.GetValueAsync<string>(GreetingModule.Greeting);
            proxy.RegisterProviderTask(Task.FromException<IPrerequisiteProviderDecorator>(new InvalidOperationException("cannot build")));
            proxy.Complete();

            // The aggregator is asked before any provider is applied; the provider applied
            // afterwards throws straight from GetValueAsync.
            var aggregator = new PrerequisiteProviderAggregator(InstanceContextFactory.Default, new TaskFactory());
            var broken = aggregator.GetValueAsync<string>(GreetingModule.Greeting);
            aggregator.Apply(new ThrowingProvider());

            // Wait throws AggregateException for a faulted task, so both early requests must fault
            // rather than hang.
            Assert.Throws<AggregateException>(() => missing.Wait(TimeSpan.FromSeconds(20)));
            Assert.Throws<AggregateException>(() => broken.Wait(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void Observing_a_permission_that_no_provider_supplies_gives_a_value()
        {
            var repository = Start(new RecordingStrategy(), null, new GreetingModule());

            // GreetingModule supplies no provider for this prerequisite, yet the first permission
            // observed must be true.
            var first = repository.ObservePermission(new MultiplePrerequisite<Uri>()).FirstAsync().ToTask();

            Assert.True(first.Wait(TimeSpan.FromSeconds(20)), "no value was observed");
            Assert.True(first.Result);
        }

        [Fact]
        public void Full_logging_writes_one_json_entry_a_line_for_the_evaluations()
        {
            // The log factory returns the same SharedStream each time, so its text stays readable
            // after the logger closes it.
            var stream = new SharedStream();
            var repository = Start(new RecordingStrategy(), () => stream, new GreetingModule());

            Assert.Equal("hello", repository.GetValue(GreetingModule.Greeting));

            // Entries are written in batches, at the latest after the two second period.
            string text = null;
            // Polls up to 100 times 100 ms, about ten seconds, until the greeting evaluation
            // appears.
            for (int i = 0; i < 100 && (text == null || !text.Contains("greeting")); i++)
            {
                Thread.Sleep(100);
                text = stream.Text;
            }

            Assert.Contains("greeting", text);
            // Each non-empty line must be one JSON object, checked only by its opening and closing
            // braces.
            foreach (var line in text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                Assert.StartsWith("{", line);
                Assert.EndsWith("}", line);
            }
        }

        // A memory stream that keeps its bytes readable after the writer closes it.
        internal sealed class SharedStream : MemoryStream
        {
            /// <summary>
            /// Guards writes against Text being read from the test thread.
            /// </summary>
            private readonly object _sync = new object();
            /// <summary>
            /// Holds the bytes captured at disposal, once the stream is closed.
            /// </summary>
            private byte[] _closed;

            public string Text
            {
                get
                {
                    lock (_sync)
                    {
                        // Uses the snapshot taken at disposal, or the current contents while the
                        // stream is still open.
                        return Encoding.UTF8.GetString(_closed ?? ToArray());
                    }
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (_sync) base.Write(buffer, offset, count);
            }

            protected override void Dispose(bool disposing)
            {
                // The snapshot is taken before the base class disposes the stream.
                lock (_sync) _closed = ToArray();
                base.Dispose(disposing);
            }
        }
    }
}
