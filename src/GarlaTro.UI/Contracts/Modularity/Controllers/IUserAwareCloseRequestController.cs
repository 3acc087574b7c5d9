/*
 * Declares two request methods, one to close this tab and one to close all other tabs on the
 * user's behalf, each with a matching parameterless event.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public interface IUserAwareCloseRequestController : IController
    {
        void RequestCloseByUser();

        event Action CloseByUserRequested;

        void RequestCloseAllOtherTabsByUser();
        
        event Action CloseAllOtherTabsByUserRequested;
    }
}
