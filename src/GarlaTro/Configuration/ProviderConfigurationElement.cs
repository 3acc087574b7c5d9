using System;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace GarlaTro.Configuration
{
    public class ProviderConfigurationElement : ConfigurationElement
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Type.")]
        [ConfigurationPropertyAttribute(TypePropertyName, IsRequired=true, IsKey=true, IsDefaultCollection=false)]
        public virtual string Type
        {
            get
            {
                return ((string)(base[TypePropertyName]));
            }
            set
            {
                base[TypePropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Contexts.")]
        [ConfigurationPropertyAttribute(ContextsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        public virtual global::GarlaTro.Configuration.ContextElementCollection Contexts
        {
            get
            {
                return ((global::GarlaTro.Configuration.ContextElementCollection)(base[ContextsPropertyName]));
            }
            set
            {
                base[ContextsPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Interceptors.")]
        [ConfigurationPropertyAttribute(InterceptorsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        public virtual global::GarlaTro.Configuration.InterceptorsElementCollection Interceptors
        {
            get
            {
                return ((global::GarlaTro.Configuration.InterceptorsElementCollection)(base[InterceptorsPropertyName]));
            }
            set
            {
                base[InterceptorsPropertyName] = value;
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string TypePropertyName = "type";
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ContextsPropertyName = "contexts";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string InterceptorsPropertyName = "interceptors";
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }
}
