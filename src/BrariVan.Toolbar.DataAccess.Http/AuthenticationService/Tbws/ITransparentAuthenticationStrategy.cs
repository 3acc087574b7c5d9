namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    /// <summary>
    /// The authentication strategy that signs in without asking for credentials.
    /// </summary>
    internal interface ITransparentAuthenticationStrategy : IAuthenticationStrategy
    {
    }
}
