namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    /// <summary>
    /// The member names are upper case, so they can match the service's reason text verbatim.
    /// Renaming one would change that text.
    /// </summary>
    internal enum AuthenticationFailureReason
    {
        /// <summary>
        /// The password has expired.
        /// </summary>
        PASSWORD_EXPIRED,

        /// <summary>
        /// The user's account is locked.
        /// </summary>
        ACCOUNT_LOCKED,

        /// <summary>
        /// The user could not be authenticated.
        /// </summary>
        AUTHENTICATION_FAILURE,

        /// <summary>
        /// The user is not allowed to use Toolbar.
        /// </summary>
        ILLEGAL_USER,

        /// <summary>
        /// The user's authentication cookie is invalid.
        /// </summary>
        INVALID_COOKIE,

        /// <summary>
        /// A user provided PIN was rejected and must be changed before any further authorization attempts.
        /// </summary>
        NEW_PIN_REJECTED,

        /// <summary>
        /// A New PIN must be issued.
        /// </summary>
        NEW_PIN_REQUIRED,

        /// <summary>
        /// A next token must be issued.
        /// </summary>
        NEXT_TOKEN_REQUIRED,

        /// <summary>
        /// A Final login is required.
        /// </summary>
        FINAL_LOGIN_REQUIRED,

        /// <summary>
        /// The license is missing or inactive
        /// </summary>
        INACTIVE_NORTENO_LICENSE,

        /// <summary>
        /// The license is retired.
        /// </summary>
        RETIRED_NORTENO_LICENSE,

        /// <summary>
        /// The user is not a valid norteno user.
        /// </summary>
        NON_NORTENO_USER,

        /// <summary>
        /// There is no summary for this value. It sits last, so existing values keep their
        /// ordinals.
        /// </summary>
        INCORRECT_AUTHENTICATION_TYPE
    }
}
