/*
 * Converts an apps data object into an array of app details.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    internal interface IAppDetailsConverter
    {
        IAppDetails[] Convert(IAppsDto dto);
    }
}
