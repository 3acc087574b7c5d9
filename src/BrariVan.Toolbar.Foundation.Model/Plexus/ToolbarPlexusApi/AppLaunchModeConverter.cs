/*
 * Translates an interop AppLaunchMode into the ApplicationLaunchModeDto member of the same name,
 * as an extension method on the request's enum, so callers can write mode.Convert().
 */
using System;
using BrariVan.Toolbar.Synapse.Client;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal static class AppLaunchModeConverter
    {
        /// <summary>
        /// Maps each launch mode one to one; an unknown value, including any added later, throws.
        /// </summary>
        internal static ApplicationLaunchModeDto Convert(this AppLaunchMode requestAppLaunchMode)
        {
            switch (requestAppLaunchMode)
            {
                case AppLaunchMode.Default:
                    return ApplicationLaunchModeDto.Default;
                case AppLaunchMode.SingleInstance:
                    return ApplicationLaunchModeDto.SingleInstance;
                case AppLaunchMode.MultiInstance:
                    return ApplicationLaunchModeDto.MultiInstance;
                default:
                    // The exception carries the parameter name and the rejected value; an integer
                    // cast to AppLaunchMode that matches no named member also ends up here.
                    throw new ArgumentOutOfRangeException(nameof(requestAppLaunchMode), requestAppLaunchMode, null);
            }
        }
    }
}
