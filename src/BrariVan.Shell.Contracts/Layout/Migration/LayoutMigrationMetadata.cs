/*
 * Immutable metadata for one layout migration: a factory key, a required name, and a required
 * prerequisite for a converter that maps one layout section to another. Accepting a visitor passes
 * it on only to that converter prerequisite, so the key and name are never visited.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Layout.Migration
{
    public sealed class LayoutMigrationMetadata : BaseMetadata
    {
        /// <summary>
        /// The fields are readonly and set once in the constructor.
        /// </summary>
        readonly UiKey _factoryKey;
        readonly string _name;
        readonly Prerequisite<IFactory<ILayoutSection, ILayoutSection>> _converterPrerequisite;

        public LayoutMigrationMetadata(UiKey factoryKey, string name, Prerequisite<IFactory<ILayoutSection, ILayoutSection>> converterPrerequisite)
        {
            // Name and prerequisite are validated, but factoryKey is stored without a check.
            Guard.ArgumentIsNotEmpty(name, "name");
            Guard.ArgumentIsNotNull(converterPrerequisite, "converterPrerequisite");

            _factoryKey = factoryKey;
            _name = name;
            _converterPrerequisite = converterPrerequisite;
        }

        public UiKey FactoryKey
        {
            get { return _factoryKey; }
        }

        public string Name
        {
            get { return _name; }
        }

        public Prerequisite<IFactory<ILayoutSection, ILayoutSection>> ConverterPrerequisite
        {
            get { return _converterPrerequisite; }
        }

        public override void Accept(IMetadataVisitor visitor)
        {
            // The visitor is checked here before it is handed to the prerequisite.
            Guard.ArgumentIsNotNull(visitor, "visitor");

            ConverterPrerequisite.Accept(visitor);
        }
    }
}
