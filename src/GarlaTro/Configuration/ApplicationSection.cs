using GarlaTro.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace GarlaTro.Configuration
{
    public class ApplicationSection : ConfigurationSection
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        public static ApplicationSection Instance
        {
            get
            {
                return ((ApplicationSection)(System.Configuration.ConfigurationManager.GetSection(ApplicationSectionSectionName)));
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [ConfigurationProperty(XmlnsPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        public string Xmlns
        {
            get
            {
                return ((string)(base[XmlnsPropertyName]));
            }
        }
        #region Construction and Destruction
        #endregion Construction and Destruction
    
        #region Properties
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ApplicationSectionSectionName = "application";
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string XmlnsPropertyName = "xmlns";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        [Description("The Modules.")]
        [ConfigurationPropertyAttribute(ModulesPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false)]
        public virtual global::ConfigSourceTest.ModulesCollection Modules
        {
            get
            {
                return ((global::ConfigSourceTest.ModulesCollection)(base[ModulesPropertyName]));
            }
            set
            {
                base[ModulesPropertyName] = value;
            }
        }
        
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.0")]
        internal const string ModulesPropertyName = "modules";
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
