/*
 * Fills a caller-supplied dictionary with variables for a launch message, asynchronously, using
 * the same signature as the Populate method of IEnvironmentVariablesProvider.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    public interface IInteropEnvironmentVariablesProvider
    {
        Task PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary);
    }
}
