/*
 * Answers the browser's IOleClientSite calls with fixed HRESULTs. Saving, monikers and layout
 * requests return E_NOTIMPL. Requests to show the object or its window succeed without doing
 * anything.
 */
using System.Runtime.InteropServices.ComTypes;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IOleClientSite: nothing to save, no moniker, no container; showing is accepted.
    /// </summary>
    public class OleClientSite : IOleClientSite
    {
        public int SaveObject() => HResults.E_NOTIMPL;

        public int GetMoniker(uint dwAssign, uint dwWhichMoniker, out IMoniker ppmk)
        {
            ppmk = null;
            return HResults.E_NOTIMPL;
        }

        /// <summary>
        /// Returns E_NOINTERFACE rather than E_NOTIMPL, with ppContainer null, to report that the
        /// site has no container.
        /// </summary>
        public int GetContainer(out IOleContainer ppContainer)
        {
            ppContainer = null;
            return HResults.E_NOINTERFACE;
        }

        public int ShowObject() => HResults.S_OK;

        public int OnShowWindow(bool fShow) => HResults.S_OK;

        public int RequestNewObjectLayout() => HResults.E_NOTIMPL;
    }
}
