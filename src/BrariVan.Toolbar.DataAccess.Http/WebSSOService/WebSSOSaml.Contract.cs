namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;


    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://websso.db.com/ws/saml/", ConfigurationName="WebSSOService.WebSSOSaml")]
    internal interface WebSSOSaml {
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateBasic", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.PasswordExpiredFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="PasswordExpiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IncorrectAuthenticationTypeFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="IncorrectAuthenticationTypeFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="IllegalUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InactiveLicenseFault), Action="http://websso.db.com/ws/saml/AuthenticateBasic", Name="InactiveLicenseFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateBasicResponse AuthenticateBasic(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateBasicRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateSecurId", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NewPinRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="NewPinRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NextTokenRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="NextTokenRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.FinalLoginRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="FinalLoginRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NewPinRejectedFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="NewPinRejectedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurId", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateSecurIdResponse AuthenticateSecurId(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateSecurIdRequest request);

        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NewPinRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="NewPinRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NextTokenRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="NextTokenRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.FinalLoginRequiredFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="FinalLoginRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateSecurIdE2E", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateSecurIdE2EResponse AuthenticateSecurIdE2E(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateSecurIdE2ERequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/ChangeUserE2EPIN", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/ChangeUserE2EPIN", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/ChangeUserE2EPIN", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NextTokenRequiredFault), Action="http://websso.db.com/ws/saml/ChangeUserE2EPIN", Name="NextTokenRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/ChangeUserE2EPIN", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.ChangeUserE2EPINResponse ChangeUserE2EPIN(BrariVan.Toolbar.DataAccess.Http.WebSSOService.ChangeUserE2EPINRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/GetE2EPublicKey", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/GetE2EPublicKey", Name="SystemFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="PublicKey")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetE2EPublicKeyResponse GetE2EPublicKey(BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetE2EPublicKeyRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/GenerateRandom", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/GenerateRandom", Name="SystemFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.GenerateRandomResponse GenerateRandom(BrariVan.Toolbar.DataAccess.Http.WebSSOService.GenerateRandomRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/Authenticate", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NewPinRequiredFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="NewPinRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NextTokenRequiredFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="NextTokenRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.FinalLoginRequiredFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="FinalLoginRequiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NewPinRejectedFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="NewPinRejectedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="IllegalUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.PasswordExpiredFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="PasswordExpiredFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IncorrectAuthenticationTypeFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="IncorrectAuthenticationTypeFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InactiveLicenseFault), Action="http://websso.db.com/ws/saml/Authenticate", Name="InactiveLicenseFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateResponse Authenticate(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateCookie", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidCookieFault), Action="http://websso.db.com/ws/saml/AuthenticateCookie", Name="InvalidCookieFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateCookie", Name="SystemFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateCookieResponse AuthenticateCookie(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateCookieRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/ValidateAssertion", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/ValidateAssertion", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidAssertionFault), Action="http://websso.db.com/ws/saml/ValidateAssertion", Name="InvalidAssertionFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="AssertionData")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.ValidateAssertionResponse ValidateAssertion(BrariVan.Toolbar.DataAccess.Http.WebSSOService.ValidateAssertionRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/GetBrowserSSOUrl", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/GetBrowserSSOUrl", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidAssertionFault), Action="http://websso.db.com/ws/saml/GetBrowserSSOUrl", Name="InvalidAssertionFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidTargetUrlFault), Action="http://websso.db.com/ws/saml/GetBrowserSSOUrl", Name="InvalidTargetUrlFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="SSOUrl")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetBrowserSSOUrlResponse GetBrowserSSOUrl(BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetBrowserSSOUrlRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/GetIdPSAMLResponse", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/GetIdPSAMLResponse", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidCookieFault), Action="http://websso.db.com/ws/saml/GetIdPSAMLResponse", Name="InvalidCookieFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Response")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetIdPSAMLResponseResponse GetIdPSAMLResponse(BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetIdPSAMLResponseRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidAssertionFault), Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", Name="InvalidAssertionFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", Name="IllegalUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InvalidTargetDomainFault), Action="http://websso.db.com/ws/saml/AssertionToSlaveCookie", Name="InvalidTargetDomainFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Cookie")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AssertionToSlaveCookieResponse AssertionToSlaveCookie(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AssertionToSlaveCookieRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.RetiredLicenseFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="RetiredLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InactiveLicenseFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="InactiveLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NonNORTENOUserFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="NonNORTENOUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateNortenoSoftToken", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateNortenoSoftTokenResponse AuthenticateNortenoSoftToken(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateNortenoSoftTokenRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.RetiredLicenseFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="RetiredLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InactiveLicenseFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="InactiveLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NonNORTENOUserFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="NonNORTENOUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/GetSecureMessageByWebSSOId", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="SecuredMessage")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetSecureMessageByWebSSOIdResponse GetSecureMessageByWebSSOId(BrariVan.Toolbar.DataAccess.Http.WebSSOService.GetSecureMessageByWebSSOIdRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.RetiredLicenseFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="RetiredLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.InactiveLicenseFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="InactiveLicenseFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.NonNORTENOUserFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="NonNORTENOUserFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateNORTENOOffline", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateNORTENOOfflineResponse AuthenticateNORTENOOffline(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateNORTENOOfflineRequest request);
        
        [OperationContractAttribute(Action="http://websso.db.com/ws/saml/AuthenticateVascoDigipass", ReplyAction="*")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.SystemFault), Action="http://websso.db.com/ws/saml/AuthenticateVascoDigipass", Name="SystemFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AccountLockedFault), Action="http://websso.db.com/ws/saml/AuthenticateVascoDigipass", Name="AccountLockedFault")]
        [FaultContractAttribute(typeof(BrariVan.Toolbar.DataAccess.Http.WebSSOService.IllegalUserFault), Action="http://websso.db.com/ws/saml/AuthenticateVascoDigipass", Name="IllegalUserFault")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: MessageParameter(Name="Assertion")]
        BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateVascoDigipassResponse AuthenticateVascoDigipass(BrariVan.Toolbar.DataAccess.Http.WebSSOService.AuthenticateVascoDigipassRequest request);
    }
}
