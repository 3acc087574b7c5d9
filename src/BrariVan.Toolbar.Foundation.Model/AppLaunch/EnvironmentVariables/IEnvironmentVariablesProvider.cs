/*
 * Builds environment variables for a launch in two ways: CreateEnvironmentVariables returns a
 * dictionary, while PopulateEnvironmentVariables fills one that the caller passes in. Both calls
 * are asynchronous and work from the launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    public interface IEnvironmentVariablesProvider
    {
        Task<IDictionary<string, string>> CreateEnvironmentVariables(ILaunchMessage launchMessage);
        Task PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary);
    }
}
