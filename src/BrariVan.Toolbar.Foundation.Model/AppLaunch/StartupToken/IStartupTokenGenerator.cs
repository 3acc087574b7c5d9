/*
 * Declares asynchronous generation of a string token from a launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.StartupToken
{
	internal interface IStartupTokenGenerator
	{
		Task<string> Generate(ILaunchMessage launchMessage);
	}
}
