/*
 * The constructor stores the prerequisites, the command line settings and the desktop shell
 * provider handed in by the caller, and checks that none is null. Initialize first registers the
 * command line settings, the shell provider, its Synapse client and a log context provider as
 * singletons. It then routes each stored prerequisite to the matching well-known application or
 * exception-strategy prerequisite through Map. Values are not read at construction; each is
 * resolved from the repository when something asks for it.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Toolbar.Foundation.Logging;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Logging;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.Integration.MetadataProviders
{
    /// <summary>
    /// Registers the host-supplied services and maps each supplied prerequisite onto the well-known
    /// application and exception-strategy prerequisites the framework reads.
    /// </summary>
    internal sealed class ApplicationConfigurationMetadataProvider : BaseRegistrationMetadataProvider
    {
        private readonly Prerequisite<string> _applicationIdentifier;
        private readonly Prerequisite<string> _applicationTitle;
        private readonly Prerequisite<Uri> _applicationIconUri;
        private readonly Prerequisite<string> _defaultTheme;
        private readonly ICommandLineSettings _commandLineSettings;
        private readonly Prerequisite<IExceptionHandlingStrategy> _logExceptionStrategy;
        private readonly Prerequisite<IExceptionHandlingStrategy> _logAndRethrowExceptionStrategy;
        private readonly Prerequisite<IExceptionHandlingStrategy> _unhandledExceptionStrategy;
        private readonly IDesktopShellServiceProvider _desktopShellServiceProvider;

        public ApplicationConfigurationMetadataProvider(Prerequisite<string> applicationIdentifier,
            Prerequisite<string> applicationTitle,
            Prerequisite<Uri> applicationIconUri, Prerequisite<string> defaultTheme,
            ICommandLineSettings commandLineSettings,
            Prerequisite<IExceptionHandlingStrategy> logExceptionStrategy,
            Prerequisite<IExceptionHandlingStrategy> logAndRethrowExceptionStrategy,
            Prerequisite<IExceptionHandlingStrategy> unhandledExceptionStrategy,
            IDesktopShellServiceProvider desktopShellServiceProvider)
        {
            // Only the prerequisite objects are checked, not the values inside them, so the
            // bootstrapper's icon prerequisite passes even though it wraps a null Uri.
            Guard.ArgumentIsNotNull(applicationIdentifier, nameof(applicationIdentifier));
            Guard.ArgumentIsNotNull(applicationTitle, nameof(applicationTitle));
            Guard.ArgumentIsNotNull(applicationIconUri, nameof(applicationIconUri));
            Guard.ArgumentIsNotNull(defaultTheme, nameof(defaultTheme));
            Guard.ArgumentIsNotNull(commandLineSettings, nameof(commandLineSettings));
            Guard.ArgumentIsNotNull(logExceptionStrategy, nameof(logExceptionStrategy));
            Guard.ArgumentIsNotNull(logAndRethrowExceptionStrategy, nameof(logAndRethrowExceptionStrategy));
            Guard.ArgumentIsNotNull(unhandledExceptionStrategy, nameof(unhandledExceptionStrategy));
            // The literal name matches the bootstrapper's parameter, so guard failures name the
            // argument the caller actually passed.
            Guard.ArgumentIsNotNull(desktopShellServiceProvider, "toolbarForMissionControlServiceFacade");

            // The order of these assignments has no effect, because nothing reads the fields until
            // Initialize runs.
            _defaultTheme = defaultTheme;
            _commandLineSettings = commandLineSettings;
            _logExceptionStrategy = logExceptionStrategy;
            _logAndRethrowExceptionStrategy = logAndRethrowExceptionStrategy;
            _unhandledExceptionStrategy = unhandledExceptionStrategy;
            _desktopShellServiceProvider = desktopShellServiceProvider;
            _applicationIdentifier = applicationIdentifier;
            _applicationTitle = applicationTitle;
            _applicationIconUri = applicationIconUri;
        }

        /// <summary>
        /// Service registrations come before the seven Map calls, and each Map call adds one more
        /// singleton that forwards a supplied prerequisite to its well-known target.
        /// </summary>
        protected override void Initialize()
        {
            RegisterSingleton(() => _commandLineSettings);
            RegisterSingleton(() => _desktopShellServiceProvider);
            // SynapseClient is read lazily when first resolved, not here, so the provider does not
            // need to be connected during registration.
            RegisterSingleton(() => _desktopShellServiceProvider.SynapseClient);
            // Unlike the three registrations above, this one is by type, so the container
            // constructs LogContextProvider itself instead of returning a stored instance.
            RegisterSingleton<ILogContextProvider, LogContextProvider>();

            Map(_applicationIdentifier, WellKnownApplicationPrerequisites.ApplicationIdentifier);
            Map(_applicationTitle, WellKnownApplicationPrerequisites.ApplicationTitle);
            Map(_applicationIconUri, WellKnownApplicationPrerequisites.ApplicationIconUri);
            Map(_defaultTheme, WellKnownApplicationPrerequisites.DefaultTheme);
            // These three strategy prerequisites share one type, so the mapping depends only on
            // constructor argument order (suppressed, log-rethrow, then unhandled), and swapped
            // arguments would go unnoticed.
            Map(_logExceptionStrategy, WellKnownExceptionStrategies.Suppressed);
            Map(_logAndRethrowExceptionStrategy, WellKnownExceptionStrategies.LogRethrow);
            Map(_unhandledExceptionStrategy, WellKnownExceptionStrategies.Unhandled);
        }

        /// <summary>
        /// Both prerequisites must share T, so a value can only be routed to a target of the same
        /// type, and Handles(to) binds the registration to that target.
        /// </summary>
        private void Map<T>(Prerequisite<T> from, Prerequisite<T> to)
        {
            // Resolves the source prerequisite from the repository and registers it as the target,
            // so anything that asks for the well-known prerequisite receives the supplied value.
            RegisterSingleton(repository => repository.Get(from), value => value).Handles(to);
        }
    }
}
