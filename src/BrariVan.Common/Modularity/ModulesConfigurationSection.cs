using System;
using System.Configuration;

namespace BrariVan.Common.Modularity
{
    /// <summary>
    /// Represents the modules node in the application configuration file.
    /// </summary>
    public class ModulesConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Keep the <see cref="ModuleConfigurationElementCollection"/> in the <see cref="ConfigurationSection" />.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true, IsKey = false)]
        public ModuleConfigurationElementCollection Modules
        {
            // An empty property name with IsDefaultCollection means module elements sit directly
            // under the section node, with no wrapping element.
            get { return (ModuleConfigurationElementCollection)this[String.Empty]; }
            set { this[String.Empty] = value; }
        }
    }
}
