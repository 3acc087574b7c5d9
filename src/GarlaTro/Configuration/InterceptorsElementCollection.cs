using System;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace GarlaTro.Configuration
{
    [ConfigurationCollection(typeof(GarlaTro.Configuration.InterceptorElement), AddItemName = InterceptorElementPropertyName, CollectionType = ConfigurationElementCollectionType.BasicMapAlternate)]
    public class InterceptorsElementCollection : ConfigurationElementCollection, System.Collections.Generic.ICollection<GarlaTro.Configuration.InterceptorElement>, System.Collections.Generic.IEnumerable<GarlaTro.Configuration.InterceptorElement>, System.Collections.IEnumerable
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string InterceptorElementPropertyName = "interceptor";
        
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
                return InterceptorElementPropertyName;
            }
        }
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override bool IsElementName(string elementName)
        {
           return elementName == InterceptorElementPropertyName;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((global::GarlaTro.Configuration.InterceptorElement)(element)).Type;
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        protected override ConfigurationElement CreateNewElement()
        {
            return new global::GarlaTro.Configuration.InterceptorElement();
        }
    
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.InterceptorElement this[int index]
        {
            get
            {
                return (global::GarlaTro.Configuration.InterceptorElement)(this.BaseGet(index));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public new global::GarlaTro.Configuration.InterceptorElement this[object type]
        {
            get
            {
                return (global::GarlaTro.Configuration.InterceptorElement)(this.BaseGet(type));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Add(global::GarlaTro.Configuration.InterceptorElement interceptor)
        {
            this.BaseAdd(interceptor);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Remove(global::GarlaTro.Configuration.InterceptorElement interceptor)
        {
           BaseRemove(GetElementKey(interceptor));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.InterceptorElement GetItemAt(int index)
        {
            return (global::GarlaTro.Configuration.InterceptorElement)this.BaseGet(index);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public global::GarlaTro.Configuration.InterceptorElement GetItemByKey(string type)
        {
            return (global::GarlaTro.Configuration.InterceptorElement)this.BaseGet(type);
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void Clear()
        {
            this.BaseClear();
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public bool Contains(global::GarlaTro.Configuration.InterceptorElement interceptor)
        {
            return ((this.BaseIndexOf(interceptor) >= 0));
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public void CopyTo(global::GarlaTro.Configuration.InterceptorElement[] array, int arrayIndex)
        {
            global::System.Configuration.ConfigurationElement[] localArray = array;
            this.CopyTo(localArray, arrayIndex);
        }


        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.InterceptorElement>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly();
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        bool System.Collections.Generic.ICollection<GarlaTro.Configuration.InterceptorElement>.Remove(global::GarlaTro.Configuration.InterceptorElement item)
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
        public new System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.InterceptorElement> GetEnumerator()
        {
            System.Collections.Generic.List<global::GarlaTro.Configuration.InterceptorElement> list = new System.Collections.Generic.List<global::GarlaTro.Configuration.InterceptorElement>(Count);
            System.Collections.IEnumerator enumerator = base.GetEnumerator();
            while (enumerator.MoveNext()) {
                list.Add(((global::GarlaTro.Configuration.InterceptorElement)(enumerator.Current)));
            }
            return ((System.Collections.Generic.IEnumerator<global::GarlaTro.Configuration.InterceptorElement>)(list.GetEnumerator()));
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }
}
