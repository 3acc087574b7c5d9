using System;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace GarlaTro.Configuration
{
    [ConfigurationCollection(typeof(GarlaTro.Configuration.ProviderConfigurationElement), AddItemName = ProviderConfigurationElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class MetadataElementCollection : ConfigurationElementCollection, System.Collections.Generic.ICollection<GarlaTro.Configuration.ProviderConfigurationElement>, System.Collections.Generic.IEnumerable<GarlaTro.Configuration.ProviderConfigurationElement>, System.Collections.IEnumerable
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ProviderConfigurationElementPropertyName = "provider";
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override string ElementName
        {
            get
            {
                return ProviderConfigurationElementPropertyName;
            }
        }
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override bool IsElementName(string elementName)
        {
           return elementName == ProviderConfigurationElementPropertyName;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((global::GarlaTro.Configuration.ProviderConfigurationElement)(element)).Type;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override ConfigurationElement CreateNewElement()
        {
            return new global::GarlaTro.Configuration.ProviderConfigurationElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ProviderConfigurationElement this[int index]
        {
            get
            {
                return (global::GarlaTro.Configuration.ProviderConfigurationElement)(this.BaseGet(index));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ProviderConfigurationElement this[object type]
        {
            get
            {
                return (global::GarlaTro.Configuration.ProviderConfigurationElement)(this.BaseGet(type));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Add(global::GarlaTro.Configuration.ProviderConfigurationElement provider)
        {
            this.BaseAdd(provider);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Remove(global::GarlaTro.Configuration.ProviderConfigurationElement provider)
        {
           BaseRemove(GetElementKey(provider));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ProviderConfigurationElement GetItemAt(int index)
        {
            return (global::GarlaTro.Configuration.ProviderConfigurationElement)this.BaseGet(index);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ProviderConfigurationElement GetItemByKey(string type)
        {
            return (global::GarlaTro.Configuration.ProviderConfigurationElement)this.BaseGet(type);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Clear()
        {
            this.BaseClear();
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public bool Contains(global::GarlaTro.Configuration.ProviderConfigurationElement provider)
        {
            return ((this.BaseIndexOf(provider) >= 0));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void CopyTo(global::GarlaTro.Configuration.ProviderConfigurationElement[] array, int arrayIndex)
        {
            global::System.Configuration.ConfigurationElement[] localArray = array;
            this.CopyTo(localArray, arrayIndex);
        }


        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.ProviderConfigurationElement>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly();
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.ProviderConfigurationElement>.Remove(global::GarlaTro.Configuration.ProviderConfigurationElement item)
        {
            int index = this.BaseIndexOf(item);
            if ((index == -1))
            {
                return false;
            }
            this.BaseRemoveAt(index);
            return true;
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.ProviderConfigurationElement> GetEnumerator()
        {
            System.Collections.Generic.List<global::GarlaTro.Configuration.ProviderConfigurationElement> list = new System.Collections.Generic.List<global::GarlaTro.Configuration.ProviderConfigurationElement>(Count);
            System.Collections.IEnumerator enumerator = base.GetEnumerator();
            while (enumerator.MoveNext()) {
                list.Add(((global::GarlaTro.Configuration.ProviderConfigurationElement)(enumerator.Current)));
            }
            return ((System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.ProviderConfigurationElement>)(list.GetEnumerator()));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }
}
