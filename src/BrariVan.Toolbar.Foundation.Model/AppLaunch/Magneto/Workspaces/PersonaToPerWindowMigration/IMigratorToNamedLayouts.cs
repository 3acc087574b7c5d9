/*
 * Declares a single asynchronous step that migrates layout storage.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
	internal interface IMigratorToNamedLayouts
	{
		Task MigrateLayoutStorage();
	}
}
