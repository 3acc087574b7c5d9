/*
 * Login steps: picks a login type for the required authentication and logs in with a type through
 * either a web form or a native form, each returning a session. Optional username, message,
 * password and command inputs let a caller prefill or retry a login.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface ILoginWorkflow
    {
        Task<LoginType> SelectLoginType(RequiredAuthentication requiredAuthentication);

        Task<ISession> LoginByWebForm(string initialUsername, LoginType loginType, string previousMessage = null, string password = null, string command = null);
        Task<ISession> LoginByNativeForm(string initialUsername, LoginType loginType, Exception previousLoginException = null, string message = null);
    }
}
