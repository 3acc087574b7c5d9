/*
 * Registers the UI state serialization services as singletons and exposes the state handler
 * through a prerequisite provider. Each registration resolves its dependencies into an anonymous
 * object with the first lambda, then builds the service from that object with the second. The
 * services form a chain: the converter repository feeds the serializer, and both feed the state
 * handler. Resolving IStateHandler therefore pulls in the other two. All three are built with the
 * same core TaskFactory prerequisite.
 */
namespace GarlaTro.UI
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Builders;
    using GarlaTro.Contracts.Exceptions;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.UI.Contracts.StateSerialization;
    using GarlaTro.UI.StateSerialization;

    internal sealed class UiStateSerializationMetadataprovider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            // Converter repository uses the suppressed exception strategy, so a failing converter
            // does not propagate out of it. It handles converter metadata only, so it is handed
            // those out of the whole metadata stream.
            this.RegisterSingleton(
                repository => new
                {
                    ExceptionStrategy = repository.Get<IExceptionHandlingStrategy>(WellKnownExceptionStrategies.Suppressed),
                    TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                    Metadata = repository.Get<IObservable<BaseMetadata>>(WellKnownCorePrerequisites.Metadata)
                },
                c => (IStateConverterRepository)new StateConverterRepository(c.Metadata.OfType<BaseStateDataConverterMetadata>(), c.ExceptionStrategy, c.TaskFactory));

            // The serializer reads converters through the shared IStateConverterRepository
            // singleton and gets the prerequisite repository for any other lookups.
            this.RegisterSingleton(
                repository => new
                {
                    LayoutStateConverterRepository = repository.Get<IStateConverterRepository>(),
                    TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                    Repository = repository.Get<IPrerequisiteRepository>(WellKnownCorePrerequisites.Repository)
                },
                c => (IStateDataSerializer)new StateDataSerializer(c.LayoutStateConverterRepository, c.Repository, c.TaskFactory));

            // The state handler takes both the converter repository and the serializer, so the
            // same singleton instances of each are shared with the earlier registrations.
            this.RegisterSingleton(
                repository => new
                {
                    LayoutStateConverterRepository = repository.Get<IStateConverterRepository>(),
                    StateSerializerRepository = repository.Get<IStateDataSerializer>(),
                    TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                    Repository = repository.Get<IPrerequisiteRepository>(WellKnownCorePrerequisites.Repository)
                },
                c => (IStateHandler)new StateHandler(c.LayoutStateConverterRepository, c.Repository, c.StateSerializerRepository, c.TaskFactory));

            // The provider is built from the resolved IStateHandler and answers requests for the
            // state handler provider key.
            this.RegisterProvider(c => c.Get<IStateHandler>(), c => new StateHandlerPrerequisiteProvider(c))
                .Handles(Contracts.Prerequisites.StateHandlerPrerequisites.ProviderKey);
        }
    }
}
