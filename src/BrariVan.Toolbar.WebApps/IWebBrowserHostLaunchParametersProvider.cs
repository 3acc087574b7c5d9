/*
 * Builds the command-line argument string for an engine host. Both extras are optional: one edits
 * a parameter dictionary, the other passes custom text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IWebBrowserHostLaunchParametersProvider
    {
        Task<string> CreateCommandLineArguments(
            BrowserEngineDescriptor engineDescriptor,
            Action<Dictionary<string, string>> addParametersAction = null,
            string customParameters = null);
    }
}
