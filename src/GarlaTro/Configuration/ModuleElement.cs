using GarlaTro.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace GarlaTro.Configuration
{
    public class ModuleElement : ConfigurationElement
    {
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The File.")]
        [ConfigurationPropertyAttribute(FilePropertyName, IsRequired=true, IsKey=true, IsDefaultCollection=false)]
        public virtual string File
        {
            get
            {
                return ((string)(base[FilePropertyName]));
            }
            set
            {
                base[FilePropertyName] = value;
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string FilePropertyName = "file";
        #endregion Properties
    
        #region Methods
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        #endregion Methods
    }

    public class ModuleSection : ConfigurationSection
    {
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Metadata.")]
        [ConfigurationProperty(MetadataPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=true)]
        public virtual global::GarlaTro.Configuration.MetadataElementCollection Metadata
        {
            get
            {
                return ((global::GarlaTro.Configuration.MetadataElementCollection)(base[MetadataPropertyName]));
            }
            set
            {
                base[MetadataPropertyName] = value;
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Contexts.")]
        [ConfigurationProperty(ContextsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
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
        [ConfigurationProperty(InterceptorsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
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
        internal const string MetadataPropertyName = "metadata";
        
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
