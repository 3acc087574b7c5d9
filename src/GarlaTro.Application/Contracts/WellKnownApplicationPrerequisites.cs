/*
 * Shared prerequisite objects through which the application reads its settings, initialization
 * state and environment. Most are keyed prerequisites whose keys come from the private
 * ApplicationPrerequisites enum, one member per field. The two initialization summaries are
 * unkeyed, ApplicationInitialization is a boolean permission, and MockEnvironmentPermission is an
 * EnvironmentPermission for the MOCK environment.
 */
using System;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Contracts
{
    public static class WellKnownApplicationPrerequisites
    {
        public static readonly Prerequisite<string> LogPath = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.LogPath);
        public static readonly Prerequisite<string> ApplicationVersion = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.ApplicationVersion);
        public static readonly Prerequisite<string> ApplicationTitle = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.ApplicationTitle);
        public static readonly Prerequisite<string> ApplicationIdentifier = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.ApplicationIdentifier);
        public static readonly Prerequisite<string> ApplicationReportIdentifier = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.ApplicationReportIdentifier);
        /// <summary>
        /// The only Uri-valued prerequisite; its key is the enum member ApplicationIcon.
        /// </summary>
        public static readonly Prerequisite<Uri> ApplicationIconUri = new KeyedPrerequisite<ApplicationPrerequisites, Uri>(ApplicationPrerequisites.ApplicationIcon);
        public static readonly Prerequisite<string> DefaultTheme = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.DefaultTheme);
        /// <summary>
        /// One per component (read gathered, with ToMultipleByOr); allows restricted access, unlike
        /// the application initialization summary prerequisite below.
        /// </summary>
        public static readonly Prerequisite<ComponentInitializationSummary> ApplicationComponentInitialization = new Prerequisite<ComponentInitializationSummary>(PrerequisiteOptions.Multiple | PrerequisiteOptions.AllowRestrictedAccess);
        /// <summary>
        /// Holds a single value for the whole application, without the Multiple and
        /// restricted-access options given to the per-component prerequisite above.
        /// </summary>
        public static readonly Prerequisite<ApplicationInitializationSummary> ApplicationInitializationSummary = new Prerequisite<ApplicationInitializationSummary>();
        /// <summary>
        /// Built as a Permission on the enum key rather than a KeyedPrerequisite, which makes it a
        /// boolean prerequisite.
        /// </summary>
        public static readonly Prerequisite<bool> ApplicationInitialization = new Permission<ApplicationPrerequisites>(ApplicationPrerequisites.ApplicationInitialization);
        public static readonly Prerequisite<string> SynapseEndpoint = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.SynapseEndpoint);
        public static readonly Prerequisite<string> Environment = new KeyedPrerequisite<ApplicationPrerequisites, string>(ApplicationPrerequisites.Environment);
        /// <summary>
        /// The constructor upper-cases the key, so "MOCK" is stored unchanged;
        /// BaseMockPermissionContextProvider combines this permission with a boolean setting.
        /// </summary>
        public static readonly Prerequisite<bool> MockEnvironmentPermission = new EnvironmentPermission("MOCK");

        /// <summary>
        /// Private, so its members are reachable only through the fields above, and each member
        /// backs exactly one of them.
        /// </summary>
        private enum ApplicationPrerequisites
        {
            LogPath,
            DefaultTheme,
            ApplicationInitialization,
            ApplicationVersion,
            ApplicationTitle,
            ApplicationIdentifier,
            ApplicationIcon,
            ApplicationReportIdentifier,
            SynapseEndpoint,
            Environment
        }
    }
}
