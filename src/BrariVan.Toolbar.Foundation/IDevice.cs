using System;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Describes one deployment location, tied to one environment, with its server endpoints and
    /// classification flags.
    /// </summary>
    public interface ILocation
    {
        /// <summary>
        /// If given name is null or empty, means this is the non-specific name
        /// </summary>
        bool IsDefaultForEnvironment { get; }
        
        string Name { get; }
        
        string EnvironmentNameWithoutSuffixes  { get; }
        
        /// <summary>
        /// A location belongs to one environment; several locations may share it.
        /// </summary>
        IEnvironment Environment { get; }
        
        bool IsInternal { get; }

        string ToolbarPackageLocationName { get; }

        Uri ToolbarServerUri { get; }

        bool IsProductionLike { get; }

        bool IsProduction { get;  }

        bool IsRadianz { get; }

        string GslbLocationName { get; }

        IWebLoginConfig WebLoginConfig { get; }

        Uri AutopushAnalyticServerUri { get; }
    }


    /// <summary>
    /// An environment groups locations and holds the password, single sign-on and analytics
    /// settings they share.
    /// </summary>
    public interface IEnvironment
    {
        /// <summary>
        /// Could be internal or external based on name
        /// </summary>
        string Name { get; }

        bool IsInternal { get; }

        Uri ResetPasswordUri { get; }

        Uri ChangePasswordUri { get; }

        Uri ChangeExpiredPasswordUri { get; }

        Uri SetSecurityQuestionUrl { get; }

        Uri SecurityAwarenessUri { get; }

        IWebSsoSamlServiceConfig WebSsoSamlServiceConfig { get; }

        IAutopushPublicApiKeyConfig AutopushPublicApiKeyConfig { get; }

        /// <summary>
        /// Name with any internal or external suffix removed.
        /// </summary>
        string NameWithoutExtIntSuffix { get; }

        string SetupEnvironmentName { get; }

        string UriSchemaName { get; }

        string[] SupportChatRealms { get; }

        string AppMarketMarker { get; }

        /// <summary>
        /// No radianz, no db, just PROD and UAT
        /// </summary>
        string RegistryFolderName { get; }

    }
}
