/*
 * Autofac module that registers the migration tracker, every migration class the provider finds in
 * an assembly, and one MigrationWithMeta for each metadata attribute on those classes. The
 * migration service receives these MigrationWithMeta entries as its collection of possible
 * migrations. The migration itself is resolved only when a MigrationWithMeta's Value is first
 * read.
 */
using System;
using System.Reflection;
using Autofac;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationRegistration : Autofac.Module
    {
        readonly Assembly _assembly;

        readonly IMigrationsProvider _migrationsProvider;

        public MigrationRegistration(Assembly assembly, IMigrationsProvider migrationsProvider)
        {
            _assembly = assembly;
            _migrationsProvider = migrationsProvider;
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MigrationTracker>()
                .As<IMigrationTracker>();

            foreach (var migration in _migrationsProvider.DiscoverMigrations(_assembly))
            {
                // Registering the concrete type lets the lazy factories below resolve it by type.
                builder.RegisterType(migration.Type);
                
                foreach (var migrationMeta in migration.Metas)
                {
                    // Copying into locals gives each lambda its own values for this iteration.
                    var metaCopy = migrationMeta;
                    var metas = migration;
                    builder.Register(c =>
                                         {
                                             // The context passed to a registration delegate is
                                             // only valid during that call, so IComponentContext
                                             // is resolved to get one the lazy factory can use
                                             // later.
                                             var context = c.Resolve<IComponentContext>();

                                             // IMigration types take the constructor that wraps
                                             // them in AsyncMigrationAdapter; any other discovered
                                             // type implements IAsyncMigration, as the provider's
                                             // filter ensures.
                                             if (metas.Type.IsAssignableTo<IMigration>())
                                             {
                                                 return new MigrationWithMeta(() => (IMigration)context.Resolve(metas.Type), metaCopy);
                                             }
                                             
                                             return new MigrationWithMeta(() => (IAsyncMigration)context.Resolve(metas.Type), metaCopy);
                                         });
                }
            }
        }
    }
}
