using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Providers;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.MetadataProviders
{
    /// <summary>
    ///     Class <see cref="ApplicationConfigurationMetadataProvider" /> is used for configuring application related components.
    /// </summary>
    internal sealed class ApplicationConfigurationMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        ///     Field <see cref="_logPath" /> holds log path string value.
        /// </summary>
        private readonly string _logPath;

        /// <summary>
        ///     Field <see cref="_applicationIdentifier" /> represents application identifier <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<string> _applicationIdentifier;

        /// <summary>
        ///     Field <see cref="_applicationReportIdentifier" /> represents application report identifier
        ///     <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<string> _applicationReportIdentifier;

        /// <summary>
        ///     Field <see cref="_applicationVersion" /> represents application version <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<string> _applicationVersion;

        /// <summary>
        ///     Field <see cref="_applicationTitle" /> represents application title <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<string> _applicationTitle;

        /// <summary>
        ///     Field <see cref="_applicationIconUri" /> represents application icon uri <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<Uri> _applicationIconUri;

        /// <summary>
        ///     Field <see cref="_defaultTheme" /> holds registration information for default theme name string value.
        /// </summary>
        private readonly Prerequisite<string> _defaultTheme;

        /// <summary>
        ///     Field <see cref="_commandLineSettings" /> holds command line settings instance.
        /// </summary>
        private readonly ICommandLineSettings _commandLineSettings;

        /// <summary>
        ///     Field <see cref="_logExceptionStrategy" /> represents log exception strategy <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<IExceptionHandlingStrategy> _logExceptionStrategy;

        /// <summary>
        ///     Field <see cref="_logAndRethrowExceptionStrategy" /> represents log and rethrow exception strategy
        ///     <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<IExceptionHandlingStrategy> _logAndRethrowExceptionStrategy;

        /// <summary>
        ///     Field <see cref="_unhandledExceptionStrategy" /> represents unhandled exception strategy
        ///     <see cref="Prerequisite{T}" />.
        /// </summary>
        private readonly Prerequisite<IExceptionHandlingStrategy> _unhandledExceptionStrategy;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApplicationConfigurationMetadataProvider" /> class.
        /// </summary>
        /// <param name="logPath">The log path string value.</param>
        /// <param name="applicationIdentifier">The application identifier <see cref="Prerequisite{T}" />.</param>
        /// <param name="applicationReportIdentifier">The application report identifier <see cref="Prerequisite{T}" />.</param>
        /// <param name="applicationVersion">The application version <see cref="Prerequisite{T}" />.</param>
        /// <param name="applicationTitle">The application title <see cref="Prerequisite{T}" />.</param>
        /// <param name="applicationIconUri">The application icon uri <see cref="Prerequisite{T}" />.</param>
        /// <param name="defaultTheme">The default theme <see cref="Prerequisite{T}" />.</param>
        /// <param name="commandLineSettings">The command line settings instance <see cref="ICommandLineSettings" />.</param>
        /// <param name="logExceptionStrategy">The log exception strategy <see cref="Prerequisite{T}" />.</param>
        /// <param name="logAndRethrowExceptionStrategy">The log and rethrow exception strategy <see cref="Prerequisite{T}" />.</param>
        /// <param name="unhandledExceptionStrategy">The unhandled exception strategy <see cref="Prerequisite{T}" />.</param>
        public ApplicationConfigurationMetadataProvider(string logPath, Prerequisite<string> applicationIdentifier,
            Prerequisite<string> applicationReportIdentifier, Prerequisite<string> applicationVersion,
            Prerequisite<string> applicationTitle, Prerequisite<Uri> applicationIconUri, Prerequisite<string> defaultTheme,
            ICommandLineSettings commandLineSettings, Prerequisite<IExceptionHandlingStrategy> logExceptionStrategy,
            Prerequisite<IExceptionHandlingStrategy> logAndRethrowExceptionStrategy,
            Prerequisite<IExceptionHandlingStrategy> unhandledExceptionStrategy)
        {
            // Only the log path is a plain value checked for emptiness; every other argument is a
            // prerequisite or settings object that is only checked for null, so an empty or
            // missing value behind a prerequisite surfaces later, when the container resolves it.
            Guard.ArgumentIsNotEmpty(logPath, "logPath");
            Guard.ArgumentIsNotNull(applicationIdentifier, "applicationIdentifier");
            Guard.ArgumentIsNotNull(applicationReportIdentifier, "applicationReportIdentifier");
            Guard.ArgumentIsNotNull(applicationVersion, "applicationVersion");
            Guard.ArgumentIsNotNull(applicationTitle, "applicationTitle");
            Guard.ArgumentIsNotNull(applicationIconUri, "applicationIconUri");
            Guard.ArgumentIsNotNull(defaultTheme, "defaultTheme");
            Guard.ArgumentIsNotNull(commandLineSettings, "commandLineSettings");
            Guard.ArgumentIsNotNull(logExceptionStrategy, "logExceptionStrategy");
            Guard.ArgumentIsNotNull(logAndRethrowExceptionStrategy, "logAndRethrowExceptionStrategy");
            Guard.ArgumentIsNotNull(unhandledExceptionStrategy, "unhandledExceptionStrategy");
            // Fields are stored without copying, so the prerequisites passed in are the same keys
            // later resolved in Initialize; assignment order does not matter because nothing is
            // read until Initialize runs.
            _logPath = logPath;
            _defaultTheme = defaultTheme;
            _commandLineSettings = commandLineSettings;
            _logExceptionStrategy = logExceptionStrategy;
            _logAndRethrowExceptionStrategy = logAndRethrowExceptionStrategy;
            _unhandledExceptionStrategy = unhandledExceptionStrategy;
            _applicationIdentifier = applicationIdentifier;
            _applicationVersion = applicationVersion;
            _applicationTitle = applicationTitle;
            _applicationIconUri = applicationIconUri;
            _applicationReportIdentifier = applicationReportIdentifier;
        }

        /// <summary>
        ///     Method Initialize configures application configuration registrations.
        /// </summary>
        protected override void Initialize()
        {
            // The log path is captured once and registered as a singleton under the well-known log
            // path key, so every consumer resolving that key sees the same string given to the
            // constructor.
            RegisterSingleton(() => _logPath).Handles(WellKnownApplicationPrerequisites.LogPath);

            // Registered by its own type rather than under a well-known key, so consumers resolve
            // the command line settings through the interface type.
            RegisterSingleton(() => _commandLineSettings);

            // The version is not mapped directly: a provider is registered and the caller's
            // version prerequisite is injected as its dependency override, so the well-known
            // version key is served through that provider.
            RegisterProvider<ApplicationVersionProvider>()
                .WithDependencyOverride(_applicationVersion)
                .Handles<string>(WellKnownApplicationPrerequisites.ApplicationVersion);

            // Each mapping aliases a caller-supplied prerequisite to a well-known key, so
            // consumers depend only on the well-known keys while the host decides where the values
            // come from.
            Map(_applicationIdentifier, WellKnownApplicationPrerequisites.ApplicationIdentifier);
            Map(_applicationReportIdentifier, WellKnownApplicationPrerequisites.ApplicationReportIdentifier);
            Map(_applicationTitle, WellKnownApplicationPrerequisites.ApplicationTitle);
            Map(_applicationIconUri, WellKnownApplicationPrerequisites.ApplicationIconUri);
            Map(_defaultTheme, WellKnownApplicationPrerequisites.DefaultTheme);
            // The log-only strategy is mapped to the key named Suppressed, the log-and-rethrow
            // strategy to LogRethrow and the unhandled strategy to Unhandled; swapping these would
            // change which exceptions get rethrown.
            Map(_logExceptionStrategy, WellKnownExceptionStrategies.Suppressed);
            Map(_logAndRethrowExceptionStrategy, WellKnownExceptionStrategies.LogRethrow);
            Map(_unhandledExceptionStrategy, WellKnownExceptionStrategies.Unhandled);
        }

        /// <summary>
        ///     Method Map maps <paramref name="from" /> <see cref="Prerequisite{T}" /> to <paramref name="to" />
        ///     <see cref="Prerequisite{T}" />.
        /// </summary>
        /// <typeparam name="T">The type of prerequisite.</typeparam>
        /// <param name="from">The from <see cref="Prerequisite{T}" />.</param>
        /// <param name="to">The to <see cref="Prerequisite{T}" />.</param>
        private void Map<T>(Prerequisite<T> from, Prerequisite<T> to)
        {
            // The source prerequisite is resolved lazily from the repository on first request and
            // then cached as a singleton under the target key, so later changes behind the source
            // are not picked up.
            RegisterSingleton(repository => repository.Get(from), value => value).Handles(to);
        }
    }
}
