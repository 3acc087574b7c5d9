/*
 * Turns calls on the handler side into events on the sink side. Requests to close one area, or to
 * close all other tabs of an area, reach every subscriber synchronously.
 */
using System;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class TabCloseUserRequestBridge : ITabCloseUserRequestHandler, ITabCloseUserRequestSink
    {
        public void RequestCloseByUser(UiKey areaId)
        {
            CloseByUserRequested(areaId);
        }

        public void RequestCloseAllOtherTabsByUser(UiKey areaId)
        {
            CloseAllOtherTabsByUserRequested(areaId);
        }

        /// <summary>
        /// Empty default handlers let the raising calls run without a null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action<UiKey> CloseByUserRequested = key => { };
        public event Action<UiKey> CloseAllOtherTabsByUserRequested = key => { };
    }
}
