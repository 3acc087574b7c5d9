/*
 * Finds migration classes in an assembly by reflection: concrete classes implementing IMigration
 * or IAsyncMigration, each wrapped in a MigrationDefinition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationsProvider : IMigrationsProvider
    {
        public IEnumerable<MigrationDefinition> DiscoverMigrations(Assembly assembly)
        {
            // The adapter implements IAsyncMigration but only wraps other migrations, so it is
            // kept out of discovery.
            var asyncAdapter = typeof(AsyncMigrationAdapter);

            return assembly.GetTypes()
                    .Where(type => type.IsClass && !type.IsAbstract && type != asyncAdapter)
                    .Where(type => type.IsAssignableTo<IMigration>() || type.IsAssignableTo<IAsyncMigration>())
                    .Select(type => new MigrationDefinition(type));
        }  
    }
}
