/*
 * Immutable request that describes one application launch: the target key, the referrer key, a
 * launch mode, and an optional location, parameters, environment variables, target area, topmost
 * flag and size. The constructor stores each argument in a get-only property, so a request cannot
 * change once it is built. ToString produces a one-line summary for logging.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Synapse.Client
{
    public sealed class ApplicationLaunchRequestDto
    {
        public ApplicationLaunchRequestDto(string applicationKey,
            string referrerAppKey,
            ApplicationLaunchModeDto mode,
            string applicationLocation = null,
            string applicationParameters = null,
            IDictionary<string, string> environmentVariables = null,
            UiKey? areaId = null,
            bool isTopmost = false,
            int? width = null,
            int? height = null)
        {
            ApplicationKey = applicationKey;
            Mode = mode;
            AreaId = areaId;
            IsTopmost = isTopmost;
            ReferrerAppKey = referrerAppKey;
            ApplicationLocation = applicationLocation;
            ApplicationParameters = applicationParameters;
            // A null argument becomes an empty dictionary, so EnvironmentVariables is never null
            // and callers can enumerate it without a check. A non-null argument goes through the
            // ToDictionary extension.
            EnvironmentVariables = environmentVariables?.ToDictionary() ?? new Dictionary<string, string>();
            Width = width;
            Height = height;
        }
        public string ApplicationKey { get; }
        public ApplicationLaunchModeDto Mode { get; }
        public UiKey? AreaId { get; }
        public bool IsTopmost { get; }
        public string ApplicationLocation { get; }
        public string ApplicationParameters { get; }
        public IDictionary<string, string> EnvironmentVariables { get; }
        public string ReferrerAppKey { get; }
        public int? Width { get; }
        public int? Height { get; }

        public override string ToString()
        {
            // AreaId and EnvironmentVariables are left out of this text. Null strings and null
            // sizes show as empty text, so "Width: , " means no width was given.
            return $"ApplicationKey: {ApplicationKey}, " +
                   $"ReferrerAppKey: {ReferrerAppKey}, " +
                   $"{nameof(Mode)}: {Mode}, " +
                   $"{nameof(ApplicationLocation)}: {ApplicationLocation}, " +
                   $"{nameof(ApplicationParameters)}: {ApplicationParameters}, " +
                   $"{nameof(Width)}: {Width}, " +
                   $"{nameof(Height)}: {Height}, " +
                   $"{nameof(IsTopmost)}: {IsTopmost}";
        }
    }
}
