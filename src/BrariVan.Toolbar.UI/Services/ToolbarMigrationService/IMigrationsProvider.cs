/*
 * Finds migration definitions in a given assembly and returns them as an enumerable sequence.
 */
using System.Collections.Generic;
using System.Reflection;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IMigrationsProvider
    {
        IEnumerable<MigrationDefinition> DiscoverMigrations(Assembly assembly);
    }
}
