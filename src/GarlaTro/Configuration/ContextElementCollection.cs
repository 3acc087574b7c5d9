using GarlaTro.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace GarlaTro.Configuration
{
    [ConfigurationCollection(typeof(GarlaTro.Configuration.ContextElement), AddItemName = ContextElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class ContextElementCollection : ConfigurationElementCollection, System.Collections.Generic.ICollection<GarlaTro.Configuration.ContextElement>, System.Collections.Generic.IEnumerable<GarlaTro.Configuration.ContextElement>, System.Collections.IEnumerable
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ContextElementPropertyName = "context";
        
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
                return ContextElementPropertyName;
            }
        }
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override bool IsElementName(string elementName)
        {
           return elementName == ContextElementPropertyName;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((global::GarlaTro.Configuration.ContextElement)(element)).Type;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override ConfigurationElement CreateNewElement()
        {
            return new global::GarlaTro.Configuration.ContextElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ContextElement this[int index]
        {
            get
            {
                return (global::GarlaTro.Configuration.ContextElement)(this.BaseGet(index));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.ContextElement this[object type]
        {
            get
            {
                return (global::GarlaTro.Configuration.ContextElement)(this.BaseGet(type));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Add(global::GarlaTro.Configuration.ContextElement context)
        {
            this.BaseAdd(context);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Remove(global::GarlaTro.Configuration.ContextElement context)
        {
           BaseRemove(GetElementKey(context));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ContextElement GetItemAt(int index)
        {
            return (global::GarlaTro.Configuration.ContextElement)this.BaseGet(index);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.ContextElement GetItemByKey(string type)
        {
            return (global::GarlaTro.Configuration.ContextElement)this.BaseGet(type);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Clear()
        {
            this.BaseClear();
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public bool Contains(global::GarlaTro.Configuration.ContextElement context)
        {
            return ((this.BaseIndexOf(context) >= 0));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void CopyTo(global::GarlaTro.Configuration.ContextElement[] array, int arrayIndex)
        {
            global::System.Configuration.ConfigurationElement[] localArray = array;
            this.CopyTo(localArray, arrayIndex);
        }


        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.ContextElement>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly();
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.ContextElement>.Remove(global::GarlaTro.Configuration.ContextElement item)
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
        public new System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.ContextElement> GetEnumerator()
        {
            System.Collections.Generic.List<global::GarlaTro.Configuration.ContextElement> list = new System.Collections.Generic.List<global::GarlaTro.Configuration.ContextElement>(Count);
            System.Collections.IEnumerator enumerator = base.GetEnumerator();
            while (enumerator.MoveNext()) {
                list.Add(((global::GarlaTro.Configuration.ContextElement)(enumerator.Current)));
            }
            return ((System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.ContextElement>)(list.GetEnumerator()));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }
}
