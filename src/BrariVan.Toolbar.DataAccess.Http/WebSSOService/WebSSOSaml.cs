namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService {
    using System.Diagnostics;
    using System.ServiceModel;

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://websso.example/ws/saml/")]
    public enum ValidateAssertionResponseAssertionDataAuthenticationMethod {
        
        /// <remarks/>
        Basic,
        
        /// <remarks/>
        Iwa,
        
        /// <remarks/>
        SecurId,
        
        /// <remarks/>
        Certificate,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://websso.example/ws/saml/")]
    public enum AccountLockedFaultLockMode {

        /// <remarks/>
        Permanent,

        /// <remarks/>
        Temporary,

        /// <remarks/>
        NewPin,
    }

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class WebSSOSamlClient : System.ServiceModel.ClientBase<WebSSOSaml>, WebSSOSaml {
        public WebSSOSamlClient() {
        }

        public WebSSOSamlClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public WebSSOSamlClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public WebSSOSamlClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public WebSSOSamlClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateBasicResponse WebSSOSaml.AuthenticateBasic(AuthenticateBasicRequest request) {
            return base.Channel.AuthenticateBasic(request);
        }
        
        public string AuthenticateBasic(string Username, string Password) {
            AuthenticateBasicRequest inValue = new AuthenticateBasicRequest();
            inValue.Username = Username;
            inValue.Password = Password;
            AuthenticateBasicResponse retVal = ((WebSSOSaml)(this)).AuthenticateBasic(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateSecurIdResponse WebSSOSaml.AuthenticateSecurId(AuthenticateSecurIdRequest request) {
            return base.Channel.AuthenticateSecurId(request);
        }
        
        public string AuthenticateSecurId(string Username, string Passcode, string SecurIdState) {
            AuthenticateSecurIdRequest inValue = new AuthenticateSecurIdRequest();
            inValue.Username = Username;
            inValue.Passcode = Passcode;
            inValue.SecurIdState = SecurIdState;
            AuthenticateSecurIdResponse retVal = ((WebSSOSaml)(this)).AuthenticateSecurId(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateSecurIdE2EResponse WebSSOSaml.AuthenticateSecurIdE2E(AuthenticateSecurIdE2ERequest request) {
            return base.Channel.AuthenticateSecurIdE2E(request);
        }
        
        public string AuthenticateSecurIdE2E(string Username, string EncryptedPINBlock, string SessionRandom, string Tokencode, string SecurIdState) {
            AuthenticateSecurIdE2ERequest inValue = new AuthenticateSecurIdE2ERequest();
            inValue.Username = Username;
            inValue.EncryptedPINBlock = EncryptedPINBlock;
            inValue.SessionRandom = SessionRandom;
            inValue.Tokencode = Tokencode;
            inValue.SecurIdState = SecurIdState;
            AuthenticateSecurIdE2EResponse retVal = ((WebSSOSaml)(this)).AuthenticateSecurIdE2E(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ChangeUserE2EPINResponse WebSSOSaml.ChangeUserE2EPIN(ChangeUserE2EPINRequest request) {
            return base.Channel.ChangeUserE2EPIN(request);
        }
        
        public string ChangeUserE2EPIN(string Username, string EncryptedPINBlock, string SessionRandom, string Tokencode, string SecurIdState) {
            ChangeUserE2EPINRequest inValue = new ChangeUserE2EPINRequest();
            inValue.Username = Username;
            inValue.EncryptedPINBlock = EncryptedPINBlock;
            inValue.SessionRandom = SessionRandom;
            inValue.Tokencode = Tokencode;
            inValue.SecurIdState = SecurIdState;
            ChangeUserE2EPINResponse retVal = ((WebSSOSaml)(this)).ChangeUserE2EPIN(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetE2EPublicKeyResponse WebSSOSaml.GetE2EPublicKey(GetE2EPublicKeyRequest request) {
            return base.Channel.GetE2EPublicKey(request);
        }
        
        public string GetE2EPublicKey(string Key) {
            GetE2EPublicKeyRequest inValue = new GetE2EPublicKeyRequest();
            inValue.Key = Key;
            GetE2EPublicKeyResponse retVal = ((WebSSOSaml)(this)).GetE2EPublicKey(inValue);
            return retVal.PublicKey;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GenerateRandomResponse WebSSOSaml.GenerateRandom(GenerateRandomRequest request) {
            return base.Channel.GenerateRandom(request);
        }
        
        public void GenerateRandom(ref string Random) {
            GenerateRandomRequest inValue = new GenerateRandomRequest();
            inValue.Random = Random;
            GenerateRandomResponse retVal = ((WebSSOSaml)(this)).GenerateRandom(inValue);
            Random = retVal.Random;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateResponse WebSSOSaml.Authenticate(AuthenticateRequest request) {
            return base.Channel.Authenticate(request);
        }
        
        public string Authenticate(string Username, string Passcode, string SecurIdState) {
            AuthenticateRequest inValue = new AuthenticateRequest();
            inValue.Username = Username;
            inValue.Passcode = Passcode;
            inValue.SecurIdState = SecurIdState;
            AuthenticateResponse retVal = ((WebSSOSaml)(this)).Authenticate(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateCookieResponse WebSSOSaml.AuthenticateCookie(AuthenticateCookieRequest request) {
            return base.Channel.AuthenticateCookie(request);
        }
        
        public string AuthenticateCookie(string Cookie) {
            AuthenticateCookieRequest inValue = new AuthenticateCookieRequest();
            inValue.Cookie = Cookie;
            AuthenticateCookieResponse retVal = ((WebSSOSaml)(this)).AuthenticateCookie(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValidateAssertionResponse WebSSOSaml.ValidateAssertion(ValidateAssertionRequest request) {
            return base.Channel.ValidateAssertion(request);
        }
        
        public ValidateAssertionResponseAssertionData ValidateAssertion(string Assertion) {
            ValidateAssertionRequest inValue = new ValidateAssertionRequest();
            inValue.Assertion = Assertion;
            ValidateAssertionResponse retVal = ((WebSSOSaml)(this)).ValidateAssertion(inValue);
            return retVal.AssertionData;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBrowserSSOUrlResponse WebSSOSaml.GetBrowserSSOUrl(GetBrowserSSOUrlRequest request) {
            return base.Channel.GetBrowserSSOUrl(request);
        }
        
        public string GetBrowserSSOUrl(string Assertion, string TargetUrl) {
            GetBrowserSSOUrlRequest inValue = new GetBrowserSSOUrlRequest();
            inValue.Assertion = Assertion;
            inValue.TargetUrl = TargetUrl;
            GetBrowserSSOUrlResponse retVal = ((WebSSOSaml)(this)).GetBrowserSSOUrl(inValue);
            return retVal.SSOUrl;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetIdPSAMLResponseResponse WebSSOSaml.GetIdPSAMLResponse(GetIdPSAMLResponseRequest request) {
            return base.Channel.GetIdPSAMLResponse(request);
        }
        
        public string GetIdPSAMLResponse(string Cookie, string ApplicationID) {
            GetIdPSAMLResponseRequest inValue = new GetIdPSAMLResponseRequest();
            inValue.Cookie = Cookie;
            inValue.ApplicationID = ApplicationID;
            GetIdPSAMLResponseResponse retVal = ((WebSSOSaml)(this)).GetIdPSAMLResponse(inValue);
            return retVal.Response;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AssertionToSlaveCookieResponse WebSSOSaml.AssertionToSlaveCookie(AssertionToSlaveCookieRequest request) {
            return base.Channel.AssertionToSlaveCookie(request);
        }
        
        public string AssertionToSlaveCookie(string Assertion, string TargetDomain) {
            AssertionToSlaveCookieRequest inValue = new AssertionToSlaveCookieRequest();
            inValue.Assertion = Assertion;
            inValue.TargetDomain = TargetDomain;
            AssertionToSlaveCookieResponse retVal = ((WebSSOSaml)(this)).AssertionToSlaveCookie(inValue);
            return retVal.Cookie;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateNortenoSoftTokenResponse WebSSOSaml.AuthenticateNortenoSoftToken(AuthenticateNortenoSoftTokenRequest request) {
            return base.Channel.AuthenticateNortenoSoftToken(request);
        }
        
        public string AuthenticateNortenoSoftToken(string Username, string OTP) {
            AuthenticateNortenoSoftTokenRequest inValue = new AuthenticateNortenoSoftTokenRequest();
            inValue.Username = Username;
            inValue.OTP = OTP;
            AuthenticateNortenoSoftTokenResponse retVal = ((WebSSOSaml)(this)).AuthenticateNortenoSoftToken(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSecureMessageByWebSSOIdResponse WebSSOSaml.GetSecureMessageByWebSSOId(GetSecureMessageByWebSSOIdRequest request) {
            return base.Channel.GetSecureMessageByWebSSOId(request);
        }
        
        public string GetSecureMessageByWebSSOId(string WebSSOId, string ApplicationName, string Title, string LoginAttemptId) {
            GetSecureMessageByWebSSOIdRequest inValue = new GetSecureMessageByWebSSOIdRequest();
            inValue.WebSSOId = WebSSOId;
            inValue.ApplicationName = ApplicationName;
            inValue.Title = Title;
            inValue.LoginAttemptId = LoginAttemptId;
            GetSecureMessageByWebSSOIdResponse retVal = ((WebSSOSaml)(this)).GetSecureMessageByWebSSOId(inValue);
            return retVal.SecuredMessage;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateNORTENOOfflineResponse WebSSOSaml.AuthenticateNORTENOOffline(AuthenticateNORTENOOfflineRequest request) {
            return base.Channel.AuthenticateNORTENOOffline(request);
        }
        
        public string AuthenticateNORTENOOffline(string ResponseCode, string SignedSecureMessage, string WebSSOId, string LoginAttemptId) {
            AuthenticateNORTENOOfflineRequest inValue = new AuthenticateNORTENOOfflineRequest();
            inValue.ResponseCode = ResponseCode;
            inValue.SignedSecureMessage = SignedSecureMessage;
            inValue.WebSSOId = WebSSOId;
            inValue.LoginAttemptId = LoginAttemptId;
            AuthenticateNORTENOOfflineResponse retVal = ((WebSSOSaml)(this)).AuthenticateNORTENOOffline(inValue);
            return retVal.Assertion;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AuthenticateVascoDigipassResponse WebSSOSaml.AuthenticateVascoDigipass(AuthenticateVascoDigipassRequest request) {
            return base.Channel.AuthenticateVascoDigipass(request);
        }
        
        public string AuthenticateVascoDigipass(string Username, string OTP) {
            AuthenticateVascoDigipassRequest inValue = new AuthenticateVascoDigipassRequest();
            inValue.Username = Username;
            inValue.OTP = OTP;
            AuthenticateVascoDigipassResponse retVal = ((WebSSOSaml)(this)).AuthenticateVascoDigipass(inValue);
            return retVal.Assertion;
        }
    }
}
#pragma warning restore 1591
