/*
 * Every member answers INET_E_DEFAULT_ACTION without looking at its arguments. Out parameters are
 * first set to zero or null, because C# requires them to be assigned on every return path.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IInternetSecurityManager: every decision is left to the system's security manager
    /// (INET_E_DEFAULT_ACTION).
    /// </summary>
    public class InternetSecurityManager : IInternetSecurityManager
    {
        public int SetSecuritySite(IntPtr pSite) => HResults.INET_E_DEFAULT_ACTION;

        public int GetSecuritySite(out IntPtr pSite)
        {
            // No site is kept; the pointer handed back is IntPtr.Zero.
            pSite = IntPtr.Zero;
            return HResults.INET_E_DEFAULT_ACTION;
        }

        public int MapUrlToZone(string pwszUrl, out uint pdwZone, uint dwFlags)
        {
            // pdwZone is set to 0 only to satisfy the out rule; the result code tells the caller
            // that this manager did not map the URL.
            pdwZone = 0;
            return HResults.INET_E_DEFAULT_ACTION;
        }

        /// <summary>
        /// pcbSecurityId is left as passed in, since nothing is written to pbSecurityId.
        /// </summary>
        public int GetSecurityId(string pwszUrl, IntPtr pbSecurityId, ref uint pcbSecurityId, ref uint dwReserved) => HResults.INET_E_DEFAULT_ACTION;

        public int ProcessUrlAction(string pwszUrl, uint dwAction, IntPtr pPolicy, uint cbPolicy, IntPtr pContext, uint cbContext,
            uint dwFlags, uint dwReserved) => HResults.INET_E_DEFAULT_ACTION;

        public int QueryCustomPolicy(string pwszUrl, ref Guid guidKey, out IntPtr ppPolicy, out uint pcbPolicy, IntPtr pContext,
            uint cbContext, uint dwReserved)
        {
            // Both the policy pointer and its size come back empty, so no buffer is handed to the
            // caller.
            ppPolicy = IntPtr.Zero;
            pcbPolicy = 0;
            return HResults.INET_E_DEFAULT_ACTION;
        }

        public int SetZoneMapping(uint dwZone, string lpszPattern, uint dwFlags) => HResults.INET_E_DEFAULT_ACTION;

        public int GetZoneMappings(uint dwZone, out IEnumString ppenumString, uint dwFlags)
        {
            ppenumString = null;
            return HResults.INET_E_DEFAULT_ACTION;
        }
    }
}
