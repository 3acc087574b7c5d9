/*
 * Fills a caller-supplied dictionary for a launch message like the interop provider does, but
 * synchronously and as an internal interface.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    internal interface IProxyEnvironmentVariablesProvider
    {
        void PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary);
    }
}
