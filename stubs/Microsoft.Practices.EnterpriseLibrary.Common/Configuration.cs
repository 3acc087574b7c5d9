// Stand-in for Enterprise Library 5's Common block (namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// the application-wide container and the configuration-source section that names further configuration files.
using System;
using System.Collections.Generic;
using System.Configuration;
using CommonServiceLocator;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>The container that Enterprise Library's blocks take their objects from.</summary>
    public static class EnterpriseLibraryContainer
    {
        private static volatile IServiceLocator current;

        /// <summary>
        /// The application's locator; until the application sets one, a locator that serves the
        /// blocks' default objects, built once each.
        /// </summary>
        public static IServiceLocator Current
        {
            get { return current ?? (current = new DefaultLocator()); }
            set { current = value; }
        }

        private sealed class DefaultLocator : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                lock (_instances)
                {
                    object instance;
                    if (!_instances.TryGetValue(serviceType, out instance))
                    {
                        // A block's abstract service is served by its "Impl" class beside it.
                        var implementation = serviceType.IsAbstract
                            ? serviceType.Assembly.GetType(serviceType.FullName + "Impl", false)
                            : serviceType;
                        if (implementation == null)
                        {
                            throw new InvalidOperationException($"No default {serviceType} is configured.");
                        }
                        instance = Activator.CreateInstance(implementation);
                        _instances.Add(serviceType, instance);
                    }
                    return instance;
                }
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                yield return DoGetInstance(serviceType, null);
            }
        }
    }

    /// <summary>The "enterpriseLibrary.ConfigurationSource" section: the sources that hold Enterprise Library configuration.</summary>
    public class ConfigurationSourceSection : ConfigurationSection
    {
        [ConfigurationProperty("selectedSource")]
        public string SelectedSource => (string)this["selectedSource"];

        [ConfigurationProperty("sources", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ConfigurationSourceElement))]
        public ConfigurationSourceElementCollection Sources => (ConfigurationSourceElementCollection)this["sources"];
    }

    /// <summary>
    /// The section's sources; a source whose type is the file configuration source is listed as a
    /// <see cref="FileConfigurationSourceElement"/>.
    /// </summary>
    public class ConfigurationSourceElementCollection : ConfigurationElementCollection, IEnumerable<ConfigurationSourceElement>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ConfigurationSourceElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ConfigurationSourceElement)element).Name;
        }

        public new IEnumerator<ConfigurationSourceElement> GetEnumerator()
        {
            var e = base.GetEnumerator();
            while (e.MoveNext())
            {
                var element = (ConfigurationSourceElement)e.Current;
                yield return element.IsFileSource ? new FileConfigurationSourceElement(element.Name, element.FilePath) : element;
            }
        }
    }

    public class ConfigurationSourceElement : ConfigurationElement
    {
        private const string FileSourceTypeName = "Microsoft.Practices.EnterpriseLibrary.Common.Configuration.FileConfigurationSource";
        private readonly Dictionary<string, string> _otherAttributes = new Dictionary<string, string>();

        public ConfigurationSourceElement()
        {
        }

        protected ConfigurationSourceElement(string name, string type)
        {
            this["name"] = name;
            this["type"] = type;
        }

        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name => (string)this["name"];

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type => (string)this["type"];

        internal bool IsFileSource => Type != null && Type.Split(',')[0].Trim() == FileSourceTypeName;

        internal string FilePath
        {
            get
            {
                string filePath;
                return _otherAttributes.TryGetValue("filePath", out filePath) ? filePath : null;
            }
        }

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Each kind of source has attributes of its own; they are kept by name.
            _otherAttributes[name] = value;
            return true;
        }
    }

    public class FileConfigurationSourceElement : ConfigurationSourceElement
    {
        public FileConfigurationSourceElement(string name, string filePath)
            : base(name, "Microsoft.Practices.EnterpriseLibrary.Common.Configuration.FileConfigurationSource")
        {
            FilePath = filePath;
        }

        public new string FilePath { get; }
    }
}
