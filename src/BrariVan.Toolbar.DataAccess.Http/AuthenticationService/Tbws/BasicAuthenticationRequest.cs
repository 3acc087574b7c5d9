/*
 * JSON body for a basic login, sending the user name and password under the keys "login" and
 * "password"; the constructor sets both and the setters are private.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public class BasicAuthenticationRequest
    {
        public BasicAuthenticationRequest(string login, string password)
        {
            Login = login;
            Password = password;
        }

        [JsonProperty("login")]
        public string Login { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }
    }
}
