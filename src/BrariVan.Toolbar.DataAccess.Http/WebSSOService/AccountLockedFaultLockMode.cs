namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    public enum AccountLockedFaultLockMode {
        
        /// <remarks/>
        Permanent,
        
        /// <remarks/>
        Temporary,
        
        /// <remarks/>
        NewPin,
    }
}
