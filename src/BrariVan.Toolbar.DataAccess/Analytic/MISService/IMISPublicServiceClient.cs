/*
 * Registers a failed login by login type, result and user name as an asynchronous task.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public interface IMISPublicServiceClient
    {
        Task RegisterFailedLoginEvent(LoginType loginType, LoginResult loginResult, string userName);
    }
}
