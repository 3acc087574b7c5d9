namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Builds strategies that sign in from an existing CT token instead of from user credentials.
    /// </summary>
    internal interface ICtTokenAuthenticationStrategyFactory
    {
        /// <summary>
        /// Creates a strategy to authenticate using a CT token.
        /// </summary>
        /// <param name="ctToken">The CT token.</param>
        /// <returns>An authentication strategy for CT token authentication.</returns>
        IAuthenticationStrategy Create(string ctToken);

        /// <summary>
        /// Creates a strategy to authenticate using a CT token.
        /// </summary>
        /// <param name="ctToken">The CT token.</param>
        /// <returns>An authentication strategy for CT token authentication.</returns>
        IAuthenticationStrategy CreateDirect(string ctToken);
    }
}
