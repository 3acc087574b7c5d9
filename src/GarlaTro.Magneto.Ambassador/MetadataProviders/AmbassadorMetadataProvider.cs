/*
 * Registers the Ambassador component's services with the dependency container when Initialize
 * runs. Each registration either builds its instance from prerequisites resolved through the
 * callback context, or names an implementation type for the container to construct. The layout
 * controller and the instance-id container come from context lambdas. A keyed Task prerequisite,
 * declared here, is shared between its own registration and the AmbassadorController override.
 * That ties the controller to UI-building completion.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Builders.Decorators;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.AmbassadorObservers;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Layout;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.MetadataProviders
{
    /// <summary>
    /// Provides access to the metadata for the Ambassador component.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class AmbassadorMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            // The first lambda resolves the four dependencies into an anonymous object, and the
            // second constructs the controller from it. The window-layout state handler is keyed
            // by WellKnownStateKeys.WindowLayoutKeyV1.
            RegisterSingleton(
                (IPrerequisiteCallbackContext repository) => new
                {
                    WindowStateHandler =
                        repository.Get(new StateHandlerPrerequisite<WindowLayout>(WellKnownStateKeys.WindowLayoutKeyV1)),
                    TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory),
                    LayoutController = repository.Get(WellKnownUiPrerequisites.LayoutController),
                    Serializer = repository.Get(WellKnownInfrastructurePrerequisites.DefaultSerializer)
                },
                context => new AmbassadorLayoutController(
                    context.WindowStateHandler,
                    context.LayoutController,
                    context.Serializer,
                    context.TaskFactory))
                .Handles<IAmbassadorLayoutController>();

            // The key is this provider type, so this prerequisite is used only by the
            // registrations in this method.
            Prerequisite<Task> uiCompletionPrerequisite = new KeyedPrerequisite<AmbassadorMetadataProvider, Task>();
            // The singleton is the Task returned by GetAsync on the UI-building-completed bool
            // provider, registered under the keyed prerequisite.
            RegisterSingleton(
                    (IPrerequisiteCallbackContext repository) => repository.GetProvider<bool>(WellKnownUiPrerequisites.UiBuildingCompleted),
                    context => context.GetAsync())
                .Handles(uiCompletionPrerequisite);

            // The override wires the controller to the keyed UI-completion task, so the
            // registration above must remain in place.
            RegisterSingleton<IAmbassadorController, AmbassadorController>()
                .WithDependencyOverride(uiCompletionPrerequisite);

            // Every observer registered under AmbassadorObserver is combined through
            // ToMultipleByOr and handed to the aggregate observer.
            RegisterSingleton<IAmbassadorObserver, AggregateAmbassadorObserver>()
                .WithDependencyOverride(
                    WellKnownAmbassadorPrerequisites.AmbassadorObserver.ToMultipleByOr<IAmbassadorObserver>());

            RegisterSingleton<AmbassadorObservable>().Handles(WellKnownUiPrerequisites.UiComponentHandler);

            RegisterSingleton<AmbassadorSplashScreenStrategy>().HandlesMultiple<ISplashScreenStrategy>();

            // The setting defaults to an empty string. If the resolved setting still holds its
            // default value, the prerequisite yields default(Container<string>); a configured
            // value such as "abc" is wrapped as new Container<string>("abc").
            RegisterSingleton(
                    ( IPrerequisiteCallbackContext repository ) =>
                            repository.Get(
                                new SettingsPrerequisite<string>(
                                    new StringSettingsKey( "ambassadorInstanceId", string.Empty ))),
                    (applicationId) => applicationId.IsDefaultValue ? default(Container<string>) : new Container<string>(applicationId.Value))
                .Handles(WellKnownAmbassadorPrerequisites.AmbassadorIdPrerequisite);

            RegisterSingleton<IAmbassadorApplicationController, AmbassadorApplicationController>();
        }
    }
}
