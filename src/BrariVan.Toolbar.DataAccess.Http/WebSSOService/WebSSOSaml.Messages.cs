// Message contracts of the web SSO SAML service, in the form WebSSOSaml.Contract.cs (the service
// contract) and WebSSOSaml.cs (its client) use: each request carries the fields the client sets,
// each response the field it reads.
namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService {
    using System.ServiceModel;
    using System.Xml.Serialization;
    [MessageContract(WrapperName="AuthenticateBasic", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateBasicRequest {
        /// <summary>
        /// Order 0 puts Username first inside the AuthenticateBasic wrapper element; the element
        /// takes its name from the field.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        /// <summary>
        /// Order 1 puts Password after Username. Both are children of the wrapper, in the namespace
        /// named on each member.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string Password;

        /// <summary>
        /// Declaring the two-argument constructor removes the compiler's default one, so this empty
        /// constructor keeps new AuthenticateBasicRequest() and object initializers working.
        /// </summary>
        public AuthenticateBasicRequest() {
        }

        /// <summary>
        /// The parameters carry the same names as the fields, so each assignment needs this. to
        /// reach the field.
        /// </summary>
        public AuthenticateBasicRequest(string Username, string Password) {
            // Without this., the statement would assign the parameter to itself and leave the
            // field null.
            this.Username = Username;
            this.Password = Password;
        }
    }

    [MessageContract(WrapperName="AuthenticateBasicResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateBasicResponse {
        /// <summary>
        /// Order 0 is the only position, so this string is the response's whole body.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="AuthenticateSecurId", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateSecurIdRequest {
        /// <summary>
        /// Username, Passcode and SecurIdState are sent in Order 0, 1, 2.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string Passcode;
        /// <summary>
        /// This has the same name as the SecurIdState property of NextTokenRequiredFault,
        /// NewPinRequiredFault and FinalLoginRequiredFault.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string SecurIdState;

        /// <summary>
        /// This exists for the same reason as in AuthenticateBasicRequest: the three-argument
        /// constructor would otherwise remove the default one.
        /// </summary>
        public AuthenticateSecurIdRequest() {
        }

        /// <summary>
        /// Parameter names again match the fields, so the assignments below need this.
        /// </summary>
        public AuthenticateSecurIdRequest(string Username, string Passcode, string SecurIdState) {
            this.Username = Username;
            this.Passcode = Passcode;
            this.SecurIdState = SecurIdState;
        }
    }

    [MessageContract(WrapperName="AuthenticateSecurIdResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateSecurIdResponse {
        /// <summary>
        /// Like the other authenticate responses, the result is a single string at Order 0.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="AuthenticateSecurIdE2E", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateSecurIdE2ERequest {
        /// <summary>
        /// With no constructor declared, the compiler supplies a parameterless one, so these five
        /// fields are set one by one.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string EncryptedPINBlock;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string SessionRandom;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=3)]
        public string Tokencode;
        /// <summary>
        /// SecurIdState comes last, at Order 4, after the four other members.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=4)]
        public string SecurIdState;
    }

    [MessageContract(WrapperName="AuthenticateSecurIdE2EResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateSecurIdE2EResponse {
        /// <summary>
        /// This response has the same single Assertion member as the other authenticate responses.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="ChangeUserE2EPIN", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class ChangeUserE2EPINRequest {
        /// <summary>
        /// This has the same five members in the same order as AuthenticateSecurIdE2ERequest. Only
        /// the wrapper name ChangeUserE2EPIN tells the two messages apart on the wire.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string EncryptedPINBlock;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string SessionRandom;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=3)]
        public string Tokencode;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=4)]
        public string SecurIdState;
    }

    [MessageContract(WrapperName="ChangeUserE2EPINResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class ChangeUserE2EPINResponse {
        /// <summary>
        /// The result is an Assertion, just as for the authenticate calls.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="GetE2EPublicKey", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetE2EPublicKeyRequest {
        /// <summary>
        /// The request's single member is Key.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Key;
    }

    [MessageContract(WrapperName="GetE2EPublicKeyResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetE2EPublicKeyResponse {
        /// <summary>
        /// The answer is returned as a string, PublicKey, at Order 0.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string PublicKey;
    }

    [MessageContract(WrapperName="GenerateRandom", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GenerateRandomRequest {
        /// <summary>
        /// The request and the response both have a member named Random; only their wrapper names
        /// separate them.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Random;
    }

    [MessageContract(WrapperName="GenerateRandomResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GenerateRandomResponse {
        /// <summary>
        /// The response's value is read from the Random element of the GenerateRandomResponse
        /// wrapper.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Random;
    }

    [MessageContract(WrapperName="Authenticate", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateRequest {
        /// <summary>
        /// This has the same members and order as AuthenticateSecurIdRequest but goes under the
        /// Authenticate wrapper, and it has no convenience constructor.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string Passcode;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string SecurIdState;
    }

    [MessageContract(WrapperName="AuthenticateResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateResponse {
        /// <summary>
        /// This has the same single-string shape as every other authenticate response.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="AuthenticateCookie", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateCookieRequest {
        /// <summary>
        /// Cookie is the only body member of this request.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Cookie;

        /// <summary>
        /// This keeps the parameterless form available alongside the one-argument constructor
        /// below.
        /// </summary>
        public AuthenticateCookieRequest() {
        }

        /// <summary>
        /// The parameter shares its name with the field, so the assignment needs this.
        /// </summary>
        public AuthenticateCookieRequest(string Cookie) {
            // Without this., the field would stay null.
            this.Cookie = Cookie;
        }
    }

    [MessageContract(WrapperName="AuthenticateCookieResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateCookieResponse {
        /// <summary>
        /// A cookie is exchanged for an Assertion string, as in the other authenticate responses.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="ValidateAssertion", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class ValidateAssertionRequest {
        /// <summary>
        /// Here Assertion is the input, whereas in the authenticate responses it is the result.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="ValidateAssertionResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class ValidateAssertionResponse {
        /// <summary>
        /// This is the only response here whose body member is a structured type rather than a
        /// string.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public ValidateAssertionResponseAssertionData AssertionData;
    }

    [MessageContract(WrapperName="GetBrowserSSOUrl", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetBrowserSSOUrlRequest {
        /// <summary>
        /// Assertion comes first, at Order 0, followed by TargetUrl.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
        /// <summary>
        /// TargetUrl is sent as a plain string; this contract applies no URL parsing.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string TargetUrl;

        /// <summary>
        /// This parameterless form stays available next to the two-argument constructor.
        /// </summary>
        public GetBrowserSSOUrlRequest() {
        }

        /// <summary>
        /// Parameter names match the fields, so the assignments below use this.
        /// </summary>
        public GetBrowserSSOUrlRequest(string Assertion, string TargetUrl) {
            this.Assertion = Assertion;
            // Both fields are set; neither argument is checked for null.
            this.TargetUrl = TargetUrl;
        }
    }

    [MessageContract(WrapperName="GetBrowserSSOUrlResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetBrowserSSOUrlResponse {
        /// <summary>
        /// The answer is a single SSOUrl string.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string SSOUrl;
    }

    [MessageContract(WrapperName="GetIdPSAMLResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetIdPSAMLResponseRequest {
        /// <summary>
        /// Cookie is sent first and ApplicationID second.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Cookie;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string ApplicationID;
    }

    [MessageContract(WrapperName="GetIdPSAMLResponseResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetIdPSAMLResponseResponse {
        /// <summary>
        /// The member is named Response, inside a wrapper whose name ends in ResponseResponse
        /// because the operation's own name already ends in Response.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Response;
    }

    [MessageContract(WrapperName="AssertionToSlaveCookie", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AssertionToSlaveCookieRequest {
        /// <summary>
        /// Assertion is sent at Order 0 and TargetDomain at Order 1.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string TargetDomain;
    }

    [MessageContract(WrapperName="AssertionToSlaveCookieResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AssertionToSlaveCookieResponse {
        /// <summary>
        /// The reply is a single Cookie string, the reverse direction of AuthenticateCookieRequest.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Cookie;
    }

    [MessageContract(WrapperName="AuthenticateNortenoSoftToken", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateNortenoSoftTokenRequest {
        /// <summary>
        /// Username and OTP are sent in that order.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string OTP;

        /// <summary>
        /// This keeps the parameterless form available next to the two-argument constructor.
        /// </summary>
        public AuthenticateNortenoSoftTokenRequest() {
        }

        /// <summary>
        /// The parameters shadow the fields of the same names, so this. is required.
        /// </summary>
        public AuthenticateNortenoSoftTokenRequest(string Username, string OTP) {
            this.Username = Username;
            this.OTP = OTP;
        }
    }

    [MessageContract(WrapperName="AuthenticateNortenoSoftTokenResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateNortenoSoftTokenResponse {
        /// <summary>
        /// The result is one Assertion string at Order 0.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="GetSecureMessageByWebSSOId", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetSecureMessageByWebSSOIdRequest {
        /// <summary>
        /// The four members are sent in Order 0 to 3; WebSSOId and LoginAttemptId also appear in
        /// AuthenticateNORTENOOfflineRequest.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string WebSSOId;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string ApplicationName;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string Title;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=3)]
        public string LoginAttemptId;
    }

    [MessageContract(WrapperName="GetSecureMessageByWebSSOIdResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class GetSecureMessageByWebSSOIdResponse {
        /// <summary>
        /// SecuredMessage is the only member of the response.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string SecuredMessage;
    }

    [MessageContract(WrapperName="AuthenticateNORTENOOffline", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateNORTENOOfflineRequest {
        /// <summary>
        /// ResponseCode and SignedSecureMessage come first, then the same WebSSOId and
        /// LoginAttemptId members as GetSecureMessageByWebSSOIdRequest, at Orders 2 and 3.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string ResponseCode;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string SignedSecureMessage;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=2)]
        public string WebSSOId;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=3)]
        public string LoginAttemptId;
    }

    [MessageContract(WrapperName="AuthenticateNORTENOOfflineResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateNORTENOOfflineResponse {
        /// <summary>
        /// The result is one Assertion string.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [MessageContract(WrapperName="AuthenticateVascoDigipass", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateVascoDigipassRequest {
        /// <summary>
        /// This has the same two members in the same order as AuthenticateNortenoSoftTokenRequest,
        /// under a different wrapper.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Username;
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=1)]
        public string OTP;

        public AuthenticateVascoDigipassRequest() {
        }

        /// <summary>
        /// The parameters shadow the fields, so the assignments below use this.
        /// </summary>
        public AuthenticateVascoDigipassRequest(string Username, string OTP) {
            this.Username = Username;
            this.OTP = OTP;
        }
    }

    [MessageContract(WrapperName="AuthenticateVascoDigipassResponse", WrapperNamespace="http://websso.db.com/ws/saml/", IsWrapped=true)]
    public partial class AuthenticateVascoDigipassResponse {
        /// <summary>
        /// The result is one Assertion string at Order 0.
        /// </summary>
        [MessageBodyMember(Namespace="http://websso.db.com/ws/saml/", Order=0)]
        public string Assertion;
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    public partial class ValidateAssertionResponseAssertionData {
        /// <summary>
        /// XmlSerializer writes this public read/write property as an element of the same name.
        /// AnonymousType on the class means the schema defines it inline in its parent element.
        /// </summary>
        public ValidateAssertionResponseAssertionDataAuthenticationMethod AuthenticationMethod { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class SystemFault {
        /// <summary>
        /// Message is the property's only detail.
        /// </summary>
        public string Message { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class InvalidCookieFault {
        /// <summary>
        /// This has the same single Message shape as SystemFault but a different root element name.
        /// </summary>
        public string Message { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class NextTokenRequiredFault {
        /// <summary>
        /// This carries a SecurIdState of the same name as the one the SecurId request contracts
        /// send.
        /// </summary>
        public string SecurIdState { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class NewPinRequiredFault {
        /// <summary>
        /// This has the same single property as NextTokenRequiredFault; only the element name
        /// differs.
        /// </summary>
        public string SecurIdState { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class FinalLoginRequiredFault {
        /// <summary>
        /// This is again a lone SecurIdState property; the three faults differ only by their root
        /// element.
        /// </summary>
        public string SecurIdState { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class AccountLockedFault {
        /// <summary>
        /// This is the only fault here whose detail is a property of an enum-named type rather than
        /// a string.
        /// </summary>
        public AccountLockedFaultLockMode LockMode { get; set; }
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class PasswordExpiredFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class IllegalUserFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class InactiveLicenseFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class RetiredLicenseFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class NonNORTENOUserFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class IncorrectAuthenticationTypeFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class InvalidAssertionFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class InvalidTargetDomainFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class InvalidTargetUrlFault {
    }

    [XmlType(AnonymousType=true, Namespace="http://websso.db.com/ws/saml/")]
    [XmlRoot(Namespace="http://websso.db.com/ws/saml/", IsNullable=false)]
    public partial class NewPinRejectedFault {
    }
}
