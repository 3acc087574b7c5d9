/*
 * Defines LocationTier and the ILocation contract, which ties a named location to its
 * IEnvironment, tier, toolbar server URI, web login settings and production flags.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    /// <summary>
    /// Sit is the zero value, and the members rise in declared order through ProdCopy, so numeric
    /// comparisons follow that order.
    /// </summary>
    public enum LocationTier
    {
        Sit,
        Qa,
        Uat,
        PreProd,
        Prod,
        ProdCopy
    }
    public interface ILocation
    {
        bool IsDefaultForEnvironment { get; }
        string Name { get; }
        string EnvironmentNameWithoutSuffixes { get; }
        LocationTier Tier { get; }
        IEnvironment Environment { get; }
        bool IsInternal { get; }
        string ToolbarPackageLocationName { get; }
        Uri ToolbarServerUri { get; }
        /// <summary>
        /// IsProductionLike and IsProduction are separate flags, and neither is derived here from
        /// Tier.
        /// </summary>
        bool IsProductionLike { get; }
        bool IsProduction { get; }
        bool IsRadianz { get; }
        string GslbLocationName { get; }
        IWebLoginConfig WebLoginConfig { get; }
        Uri AutopushAnalyticServerUri { get; }
    }
}
