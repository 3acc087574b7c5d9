/*
 * Builds the dependency registrations that the GarlaTro container consumes through the Initialize
 * override: core managers, the event aggregator, the finalization monitor, eleven keyed
 * IDispatcherFacade entries, and one IScheduler per dispatcher key. Several registrations take two
 * lambdas: the first pulls prerequisites from the repository into an anonymous context, and the
 * second builds the service from that context. Later registrations resolve earlier ones by key
 * ("Background", "UI") or by type, so their keys have to stay in step with each other.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using BrariVan.Common.Diagnostics;
using BrariVan.Common.Events;
using BrariVan.Common.Finalization;
using BrariVan.Common.Instrumentation;
using BrariVan.Common.ThreadDispatchers;
using BrariVan.Common.Unity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

#endregion using Directives

namespace BrariVan.Common.MetadataProviders
{
    public sealed class CommonMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Registers every service in turn, ending with the scheduler wrappers built in
        /// RegisterSchedulers.
        /// </summary>
        protected override void Initialize()
        {
            RegisterSingleton<IUnityMetadataRegistrator, UnityRegistrationPrerequisiteProvider>();

            // Open generic mapping exposed as a factory, so that IFactory<IWeakReference<object>>
            // can be resolved below for the finalization monitor.
            RegisterGeneric(typeof(IWeakReference<>), typeof(WeakReferenceAdapter<>))
                .AsFactory();

            RegisterSingleton<IInstrumentationManager>(() => new InstrumentationManagerImpl());

            // The diagnostics manager receives its own HardwareInformation instance, built inside
            // the lambda.
            RegisterSingleton<IDiagnosticsManager>(() => new DiagnosticsManager(new HardwareInformation()));

            // Uses Register rather than RegisterSingleton, unlike the managers around it.
            Register<ITimedAction>(() => new TimedAction());

            // The event aggregator needs the "UI" and "Background" dispatchers registered further
            // down, resolved by key; note that the constructor takes the background dispatcher
            // first and the UI dispatcher second.
            RegisterSingleton(
                repository =>
                {
                    return new
                    {
                        UiDispatcher = repository.Get<IDispatcherFacade>(new KeyedPrerequisite<string, IDispatcherFacade>("UI")),
                        BackgroundDispatcher = repository.Get<IDispatcherFacade>(new KeyedPrerequisite<string, IDispatcherFacade>("Background"))
                    };
                },
                context => (IEventAggregator)new EventAggregatorUsingDispatchers(context.BackgroundDispatcher, context.UiDispatcher));

            // These periods are captured by the monitor lambda below: checks every 30 minutes,
            // with a finalization period twice that, at 60 minutes.
            var checkPeriod = TimeSpan.FromMinutes(30);
            var finalizationPeriod = TimeSpan.FromMinutes(60);

            // Depends on the weak-reference factory, the "Background" dispatcher and the event
            // aggregator from this method, plus IClock and IInstrumentationManager resolved by
            // type.
            RegisterSingleton(
                repository =>
                {
                    return new
                    {
                        WeakReferenceProvider = repository.Get<IFactory<IWeakReference<object>>>(
                            new GenericFactoryPrerequisite<IWeakReference<object>>()),
                        Dispatcher = repository.Get<IDispatcherFacade>(new KeyedPrerequisite<string, IDispatcherFacade>("Background")),
                        Clock = repository.Get<IClock>(new Prerequisite<IClock>()),
                        EventAggregator = repository.Get<IEventAggregator>(new Prerequisite<IEventAggregator>()),
                        InstrumentationManager = repository.Get<IInstrumentationManager>(new Prerequisite<IInstrumentationManager>())
                    };
                },
                context =>
                    (IFinalizationMonitor)new FinalizationMonitor(context.WeakReferenceProvider, context.Dispatcher, context.Clock,
                        context.EventAggregator, context.InstrumentationManager, checkPeriod, finalizationPeriod));

            // Background work runs on the TaskScheduler registered under
            // WellKnownCorePrerequisites.Scheduler.
            RegisterSingleton<TaskScheduler, IDispatcherFacade>(
                    repository => repository.Get<TaskScheduler>(WellKnownCorePrerequisites.Scheduler),
                    scheduler => new BackgroundThreadDispatcher(scheduler))
                .Handles("Background");

            // The same construction as "ContinuousSingleton" below; the two differ only in
            // Register versus RegisterSingleton.
            Register<TaskScheduler, IDispatcherFacade>(
                    repository => repository.Get<TaskScheduler>(WellKnownCorePrerequisites.Scheduler),
                    scheduler => new ContinuousTaskDispatcher(scheduler))
                .Handles("ContinuousPrivate");

            RegisterSingleton<TaskScheduler, IDispatcherFacade>(
                    repository => repository.Get<TaskScheduler>(WellKnownCorePrerequisites.Scheduler),
                    scheduler => new ContinuousTaskDispatcher(scheduler))
                .Handles("ContinuousSingleton");

            // The UI dispatchers vary only in DispatcherPriority and in the optional boolean, and
            // each one is exposed under its own key.
            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Normal))
                .Handles("UI");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.ApplicationIdle))
                .Handles("UIApplicationIdle");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Background))
                .Handles("UIBackground");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Background, true))
                .Handles("UIBackgroundUIBackgroundInQueue");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Normal, true))
                .Handles("UNormalQueue");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Render, true))
                .Handles("UIRenderInQueue");

            RegisterSingleton<IDispatcherFacade>(() => new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Loaded, true))
                .Handles("UILoadedInQueue");

            RegisterSingleton<IDispatcherFacade>(() => new PublisherThreadDispatcher())
                .Handles("Publisher");

            // Runs last, so that each dispatcher key already has a registration before a scheduler
            // refers to it.
            RegisterSchedulers();
        }

        private void RegisterSchedulers()
        {
            // Key is the IScheduler handle and Value is the dispatcher key it wraps; here they
            // match. The eleven entries cover the eleven dispatcher keys registered in Initialize.
            foreach (var pair in new[]
            {
                new KeyValuePair<string, string>("Background", "Background"),
                new KeyValuePair<string, string>("ContinuousPrivate", "ContinuousPrivate"),
                new KeyValuePair<string, string>("ContinuousSingleton", "ContinuousSingleton"),
                new KeyValuePair<string, string>("Publisher", "Publisher"),
                new KeyValuePair<string, string>("UI", "UI"),
                new KeyValuePair<string, string>("UIApplicationIdle", "UIApplicationIdle"),
                new KeyValuePair<string, string>("UIBackground", "UIBackground"),
                new KeyValuePair<string, string>("UIBackgroundUIBackgroundInQueue", "UIBackgroundUIBackgroundInQueue"),
                new KeyValuePair<string, string>("UNormalQueue", "UNormalQueue"),
                new KeyValuePair<string, string>("UILoadedInQueue", "UILoadedInQueue"),
                new KeyValuePair<string, string>("UIRenderInQueue", "UIRenderInQueue")
            })
            {
                // The lambda captures this copy, so each registration resolves its own dispatcher
                // key and not a shared loop variable.
                var tempItem = pair;

                // Each scheduler resolves its dispatcher by key and adapts it through AsScheduler.
                RegisterSingleton<IDispatcherFacade, IScheduler>(
                        repository => repository.Get<IDispatcherFacade>(new KeyedPrerequisite<string, IDispatcherFacade>(tempItem.Value)),
                        dispatcher => dispatcher.AsScheduler())
                    .Handles(tempItem.Key);
            }
        }
    }
}
