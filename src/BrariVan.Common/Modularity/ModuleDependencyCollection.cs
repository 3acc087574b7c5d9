using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Common.Modularity
{
    /// <summary>
    /// Collection of dependencies for a module.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable", Justification = "WinDev3116")]
    public class ModuleDependencyCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Creates the <see cref="ModuleDependencyCollection"/> instance.
        /// </summary>
        public ModuleDependencyCollection()
        {
        }

        /// <summary>
        /// Creates the <see cref="ModuleDependencyCollection"/> instance.
        /// </summary>
        /// <param name="dependencies">the collection of <see cref="ModuleDependencyConfigurationElement"/> instances.</param>
        public ModuleDependencyCollection(ModuleDependencyConfigurationElement[] dependencies)
        {
            // A null array is rejected. Elements are added in array order.
            Guard.ArgumentIsNotNull(dependencies, "dependencies");
            foreach (var dependency in dependencies)
            {
                BaseAdd(dependency);
            }
        }

        /// <summary>
        /// Gets the type of the configuration collection.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            // BasicMap means the children are plain "dependency" elements, with no add, remove or
            // clear tags.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Gets the name used to identify this collection of elements
        /// in the configuration file when overridden in a derived class.
        /// </summary>
        protected override string ElementName
        {
            // The XML tag name of each child element in the configuration file.
            get { return "dependency"; }
        }

        /// <summary>
        /// Gets the <see cref="module-dependency"/> configuration element.
        /// </summary>
        public new ModuleDependencyConfigurationElement this[int index]
        {
            // Looks up by position, not by module name.
            get { return (ModuleDependencyConfigurationElement)BaseGet(index); }
        }

        /// <summary>
        /// Creates a new System.Configuration.ConfigurationElement.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleDependencyConfigurationElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The System.Configuration.ConfigurationElement to return the key for.</param>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            // The module name is the collection key, so lookups and merges match dependencies by
            // this value.
            return ((ModuleDependencyConfigurationElement)element).ModuleName;
        }
    }
}
