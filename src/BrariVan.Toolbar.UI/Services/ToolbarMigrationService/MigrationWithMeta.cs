/*
 * Lazy handle to a migration and its metadata, so the service can check the metadata without
 * creating the migration; a synchronous migration is wrapped in AsyncMigrationAdapter when the
 * value is first read.
 */
using System;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationWithMeta : Lazy<IAsyncMigration>
    {
        public MigrationWithMeta(Func<IMigration> valueFactory, IMigrationMeta meta)
            : base(() => new AsyncMigrationAdapter(valueFactory()))
        {
            Argument.RequireNotNull(meta, "meta");

            Meta = meta;
        }

        public MigrationWithMeta(Func<IAsyncMigration> valueFactory, IMigrationMeta meta)
            : base(valueFactory)
        {
            Argument.RequireNotNull(meta, "meta");

            Meta = meta;
        }

        public IMigrationMeta Meta { get; private set; }
    }
}
