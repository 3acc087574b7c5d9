/*
 * Holds the type name of one configured context, which is checked through Guard.ArgumentIsNotEmpty
 * before it is stored.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Configuration;

namespace GarlaTro.Core.Configuration
{
    internal class ContextConfiguration : IContextConfiguration
    {
        public ContextConfiguration(string typeName)
        {
            Guard.ArgumentIsNotEmpty(typeName, "typeName");

            TypeName = typeName;
        }

        public string TypeName { get; private set; }
    }
}
