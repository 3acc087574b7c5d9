using System;
using System.Diagnostics;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's IOleObject: site, host names and verbs.
    /// </summary>
    public class OleObjectWrapper : ComObjectWrapper<IOleObject>
    {
        private const uint OleCloseNoSave = 1;

        public OleObjectWrapper(IOleObject comObject)
            : base(comObject)
        {
        }

        public int SetClientSite(IOleClientSite site) => ComObject.SetClientSite(site);

        /// <summary>
        /// Names this process as the container application.
        /// </summary>
        public int SetHostName() => ComObject.SetHostNames(Process.GetCurrentProcess().ProcessName, null);

        public int DoOleVerb(tagRECT rect, IOleClientSite site, IntPtr hwndParent, OLEDOVERB verb)
        {
            return ComObject.DoVerb((int)verb, IntPtr.Zero, site, 0, hwndParent, ref rect);
        }

        /// <summary>
        /// Closes the object without saving and takes the site back, so the browser lets go of the host.
        /// </summary>
        public override void Dispose()
        {
            if (ComObject != null)
            {
                ComObject.Close(OleCloseNoSave);
                ComObject.SetClientSite(null);
            }

            base.Dispose();
        }
    }
}
