/*
 * Can be initialized or restarted, sends app keys, and raises OnMessage with LiteMessage values.
 */
using BrariVan.Toolbar.Foundation.Model.Lite;
using System;

namespace BrariVan.Toolbar.Lite.Services
{
    public interface IMainToolbarClient
    {
        event Action<LiteMessage> OnMessage;

        void Initialize();
        void Restart();
        void SendApps(string[] appKeys);
    }
}
