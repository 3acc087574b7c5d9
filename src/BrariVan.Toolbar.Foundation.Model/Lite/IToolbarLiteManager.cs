/*
 * Registers toolbar lite processes with their user, process, app, and a pair of in and out pipes.
 * It raises their incoming messages and can expire sessions.
 */
using System;
using System.IO.Pipes;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public interface IToolbarLiteManager
    {
        event Action<LiteMessage> OnMessage;
        
        void RegisterToolbarLite(string userLogin, bool isLinkedLogin, IProcessDescription processDescription, PipeStream pipeStreamIn, PipeStream pipeStreamOut, ILaunchable app);
        void ExpireSession();
    }
}
