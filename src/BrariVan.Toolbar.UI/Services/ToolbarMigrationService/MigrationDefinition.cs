/*
 * Pairs a migration class with the metadata attributes found on it, read once by reflection when
 * the definition is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationDefinition
    {
        private readonly Type _type;

        private readonly IMigrationMeta[] _metas;

        public MigrationDefinition(Type type)
        {
            _type = type;

            // The false argument skips inherited attributes. A class with two Migration attributes
            // yields two metas and so two separate registrations.
            _metas = type.GetCustomAttributes(false)
                .OfType<IMigrationMeta>()
                .ToArray();
        }

        public Type Type
        {
            get
            {
                return _type;
            }
        }

        public IEnumerable<IMigrationMeta> Metas
        {
            get
            {
                return _metas;
            }
        }
    }
}
