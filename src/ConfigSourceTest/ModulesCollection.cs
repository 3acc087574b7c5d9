using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;

namespace ConfigSourceTest
{
    [ConfigurationCollection(typeof(GarlaTro.Configuration.ModuleElement), AddItemName = ModuleElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class ModulesCollection : ConfigurationElementCollection
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ModuleElementPropertyName = "module";
        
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
                return ModuleElementPropertyName;
            }
        }
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override bool IsElementName(string elementName)
        {
           return elementName == ModuleElementPropertyName;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((global::GarlaTro.Configuration.ModuleElement)(element)).File;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override ConfigurationElement CreateNewElement()
        {
            return new global::GarlaTro.Configuration.ModuleElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ModuleElement this[int index]
        {
            get
            {
                return (global::GarlaTro.Configuration.ModuleElement)(this.BaseGet(index));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ModuleElement this[object file]
        {
            get
            {
                return (global::GarlaTro.Configuration.ModuleElement)(this.BaseGet(file));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Add(global::GarlaTro.Configuration.ModuleElement module)
        {
            this.BaseAdd(module);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Remove(global::GarlaTro.Configuration.ModuleElement module)
        {
           BaseRemove(GetElementKey(module));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ModuleElement GetItemAt(int index)
        {
            return (global::GarlaTro.Configuration.ModuleElement)this.BaseGet(index);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ModuleElement GetItemByKey(string file)
        {
            return (global::GarlaTro.Configuration.ModuleElement)this.BaseGet(file);
        }


        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }
}
