using System.Net;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Defines methods to create different authentication strategies to handle a certain <see cref="LoginType"/> of
    /// authentication.
    /// </summary>
    internal interface IAuthenticationStrategyFactory
    {
        /// <summary>
        /// Creates a strategy to authenticate using basic token.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for basic authentication.</returns>
        Task<IAuthenticationStrategy> CreateBasicStrategy(NetworkCredential credentials);

       /// <summary>
        /// Creates a strategydirect cross domain to authenticate using basic token.
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for basic direct authentication.</returns>
        Task<IAuthenticationStrategy> CreateBasicDirectStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using digipass token.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for digipass authentication.</returns>
        Task<IAuthenticationStrategy> CreateDigipassStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using digipass direct
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for digipass direct authentication.</returns>
        Task<IAuthenticationStrategy> CreateDigipassDirectStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using NORTENO token.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for NORTENO authentication.</returns>
        Task<IAuthenticationStrategy> CreateNORTENOStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using NORTENO direct
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for NORTENO direct authentication.</returns>
        Task<IAuthenticationStrategy> CreateNORTENODirectStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using secure ID.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for securID authentication.</returns>
        Task<IAuthenticationStrategy> CreateSecurIdStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using secure ID direct
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <returns>An authentication strategy for securID direct authentication.</returns>
        Task<IAuthenticationStrategy> CreateSecurIdDirectStrategy(NetworkCredential credentials);

        /// <summary>
        /// Creates a strategy to authenticate using next token.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <param name="nextToken">The next token.</param>
        /// <param name="secureIdstate">The secure identifier state.</param>
        /// <returns>An authentication strategy for next token authentication.</returns>
        Task<IAuthenticationStrategy> CreateNextTokenStrategy(NetworkCredential credentials, SecureString nextToken, string secureIdstate);

        /// <summary>
        /// Creates a strategy for a direct connectiion to authenticate using next token.
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <param name="nextToken">The next token.</param>
        /// <param name="secureIdState">The secure identifier state.</param>
        /// <returns>An authentication strategy for next token authentication.</returns>
        Task<IAuthenticationStrategy> CreateNextTokenDirectStrategy(NetworkCredential credentials, SecureString nextToken, string secureIdState);

        /// <summary>
        /// Creates a strategy to authenticate using new PIN.
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <param name="newPin">The new PIN.</param>
        /// <param name="secureIdstate">The secure identifier state.</param>
        /// <returns>An authentication strategy for new PIN authentication.</returns>
        Task<IAuthenticationStrategy> CreateNewPinStrategy(NetworkCredential credentials, SecureString newPin, string secureIdstate);

        /// <summary>
        /// Creates a strategy to authenticate using new PIN for a direct connection.
        /// These should be the same except for IObservableWebSambla which uses HttpclientFacade in ObservableWebSambla
        /// and the RestServiceClient.Configure has a bool to indicate direct connection or webexApp so only main difference
        /// </summary>
        /// <param name="credentials">The credentials. May contain previously obtained password for new/next token.</param>
        /// <param name="newPin">The new PIN.</param>
        /// <param name="secureIdState">The secure identifier state.</param>
        /// <returns>An authentication strategy for new PIN authentication.</returns>
        Task<IAuthenticationStrategy> CreateNewPinDirectStrategy(NetworkCredential credentials, SecureString newPin, string secureIdState);
    }
}
