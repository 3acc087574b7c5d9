/*
 * Lists placeholder app keys, signals changes by event, and closes or shows a session-expired
 * screen asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services
{
    public interface IAppPlaceHolderService
    {
        event Action PlaceHoldersChanged;
        IEnumerable<string> GetPlaceHoldersAppKeys();
        Task CloseScreen();
        Task ShowSessionExpiredScreen();
    }

}
