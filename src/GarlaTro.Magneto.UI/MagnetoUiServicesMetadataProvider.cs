/*
 * Registers the magneto UI services with the container when the provider is initialized: the
 * message box view model, view and builder, a preferences UI factory tied to a prerequisite, and
 * the window magnetism services. Three boolean settings are exposed as singletons, each keyed by a
 * magneto prerequisite so other registrations can depend on it. Window group storage is shared
 * across processes and guarded by a named mutex.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Builders.Decorators;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts.WaitHandles;
using GarlaTro.Magneto.UI.Magnetism;
using GarlaTro.Magneto.UI.MessageBox;
using GarlaTro.Magneto.UI.Preferences;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Magneto.UI;

[ExcludeFromCodeCoverage]
internal sealed class MagnetoUiServicesMetadataProvider : BaseRegistrationMetadataProvider {
    protected override void Initialize() {
        RegisterMessageBoxBuilder();
        RegisterDeprecatedPreferencesUiFactory();
        RegisterMagnetoWindowServices();
    }

    private void RegisterDeprecatedPreferencesUiFactory() {
        // The deprecated preferences UI factory is registered through a prerequisite decorator
        // under the user preferences view factory prerequisite.
        RegisterSingleton<IUiFactory>(() => new DeprecatedPreferencesUiFactory())
             .Handles<PrerequisiteBuilderDecorator<IUiFactory>, IUiFactory>(DeprecatedUiPrerequisites.UserPreferencesViewFactory);
    }

    private void RegisterMessageBoxBuilder() {
        // The factory lambda creates a new clipboard wrapper for each view model it builds instead
        // of resolving one from the container.
        RegisterFactory<IViewController, IMagnetoMessageBoxParameters, IMagnetoMessageBoxViewModel>((controller, parameters) => new MagnetoMessageBoxViewModel(controller, parameters, new MagnetoClipboard()));
        RegisterFactory<IUiFactory<IMagnetoMessageBoxViewModel>, IMessageBox, MagnetoMessageBox>();
        Register<IMessageBoxBuilder, MagnetoMessageBoxBuilder>();
    }

    private void RegisterMagnetoWindowServices() {
        // Each flag reads a boolean setting with its own default (magnetismEnabled false,
        // dockingEnabled true, title bar group moving false), passes the value through unchanged,
        // and is registered under the matching magneto prerequisite.
        RegisterSingleton<bool, bool>(repository => repository.Get(new SettingsPermission(new BooleanSettingsKey("magnetismEnabled", false))), enabled => enabled)
            .Handles<PrerequisiteBuilderDecorator<bool>, MagnetoPrerequisites, bool>(WellKnownMagnetoPrerequisites.MagnetismEnabled);

        RegisterSingleton<bool, bool>(repository => repository.Get(new SettingsPermission(new BooleanSettingsKey("dockingEnabled", true))), enabled => enabled)
            .Handles<PrerequisiteBuilderDecorator<bool>, MagnetoPrerequisites, bool>(WellKnownMagnetoPrerequisites.DockingEnabled);

        RegisterSingleton<bool, bool>(repository => repository.Get(new SettingsPermission(new BooleanSettingsKey("magneto.useTitleBarForGroupMoving", false))), enabled => enabled)
            .Handles<PrerequisiteBuilderDecorator<bool>, MagnetoPrerequisites, bool>(WellKnownMagnetoPrerequisites.TitleBarGroupMovingEnabled);

        RegisterSingleton<IMagnetismConstants, MagnetismConstants>();

        // The storage is shared between processes, so its wait handle dependency is overridden
        // with a named mutex prerequisite; the instance is also marked for disposal.
        RegisterSingleton<IWindowGroupStorage, InterprocessWindowGroupStorage>()
            .WithDependencyOverride<RegistrationBuilderDecorator<IWindowGroupStorage>, IWaitHandle>(new MutexPrerequisite("InterprocessWindowGroupStorageMutex"))
            .WithDisposingInstance();

        RegisterSingleton<IWindowMessageSubscriber, WindowMessageSubscriber>();
        RegisterSingleton<IWindowGroupRepository, WindowGroupRepository>();
        RegisterSingleton<IFactory<IMagnetoWindowComponent, IWindowMagnetismController>, WindowMagnetismControllerFactory>();
        RegisterSingleton<IWindowGroupFactory, WindowGroupFactory>();

        // The calculator is built from an anonymous context holding the screen service, with
        // screen snapping wrapping a window position calculator constructed with 15.
        RegisterSingleton(
            repository => new {
                ScreenService = repository.Get<IScreenService>(),
            },
            context => (IPositionCalculator)new ScreenSnapPositionCalculator(context.ScreenService, new WindowPositionCalculator(15)));

        RegisterSingleton<IMagnetoWindowRepository, MagnetoWindowRepository>();

        RegisterSingleton<IIconExtractor, IconExtractor>();
        RegisterSingleton<IRibbonWindowStatusService, RibbonWindowStatusService>();
        RegisterSingleton<ISecondaryLoginStatusService, SecondaryLoginStatusService>();
        RegisterSingleton<IWindowNavigationStatusService, WindowNavigationStatusService>();
    }
}
