using System.Configuration;

namespace BrariVan.Common.Modularity
{
    /// <summary>
    /// The "module" elements of a <see cref="ModulesConfigurationSection"/>, keyed by module name.
    /// </summary>
    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName => "module";

        public ModuleConfigurationElement this[int index] => (ModuleConfigurationElement)BaseGet(index);

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    /// <summary>
    /// A module named in configuration: its assembly file, type, name, whether it loads at startup,
    /// and the modules it depends on.
    /// </summary>
    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("assemblyFile", IsRequired = true)]
        public string AssemblyFile => (string)this["assemblyFile"];

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType => (string)this["moduleType"];

        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName => (string)this["moduleName"];

        [ConfigurationProperty("startupLoaded", IsRequired = false, DefaultValue = true)]
        public bool StartupLoaded => (bool)this["startupLoaded"];

        [ConfigurationProperty("dependencies", IsDefaultCollection = true, IsKey = false)]
        public ModuleDependencyCollection Dependencies => (ModuleDependencyCollection)this["dependencies"];
    }

    /// <summary>
    /// A "dependency" element: the name of a module the enclosing module depends on.
    /// </summary>
    public class ModuleDependencyConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = false)]
        public string ModuleName => (string)this["moduleName"];
    }
}
