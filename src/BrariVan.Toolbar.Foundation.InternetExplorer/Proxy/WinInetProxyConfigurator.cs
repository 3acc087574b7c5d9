/*
 * Turns ProxySettings into per-connection WinINet options for this process. System settings return
 * at once. Otherwise a two-entry option array (flags and proxy server) is built in native memory
 * and wrapped in an option list. The list is set on the zero handle, followed by the
 * settings-changed and refresh notices.
 */
using System.Runtime.InteropServices;
using Common.Logging;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    public interface IWinInetProxyConfigurator
    {
        void ConfigureForCurrentProcess(ProxySettings proxySettings);
    }

    /// <summary>
    /// Sets the LAN connection's proxy in this process's WinINet settings (the zero handle), so the
    /// browser control of this process uses it; system settings are left as they are.
    /// </summary>
    public class WinInetProxyConfigurator : IWinInetProxyConfigurator
    {
        private static readonly ILog Log = LogManager.GetLogger<WinInetProxyConfigurator>();

        public void ConfigureForCurrentProcess(ProxySettings proxySettings)
        {
            if (proxySettings.Type == ProxySettingsType.System)
            {
                Log.Info("Keeping the system proxy settings");
                return;
            }

            // Manual counts only when Details is present; Manual without Details, and any other
            // type that is not System, get Direct alone with an empty server string. For example,
            // Manual with the authority "host:8080" gives Direct | Proxy and that server string.
            var manual = proxySettings.Type == ProxySettingsType.Manual && proxySettings.Details != null;
            var flags = manual ? PerConnectionOptionFlags.Direct | PerConnectionOptionFlags.Proxy : PerConnectionOptionFlags.Direct;
            Log.InfoFormat("Setting WinINet proxy: {0}", proxySettings);
            // The three native buffers must outlive SetOption, since the list points at the array
            // and the array points at the server string. The using blocks free them only after
            // both notices have been sent.
            using (var proxyServer = new HGlobalAnsiSafeHandle(manual ? proxySettings.Details.Address.Authority : string.Empty))
            using (var options = new CoTaskMemArraySafeHandle<PerConnectionOptionStruct>(2))
            using (var list = new CoTaskMemSafeHandle<PerConnectionOptionList>())
            {
                Create.OptionsSafeArray(
                    options,
                    new PerConnectionOptionStruct { optionType = (int)PerConnectionOption.Flags, Value = { flagValue = (int)flags } },
                    new PerConnectionOptionStruct { optionType = (int)PerConnectionOption.ProxyServer, Value = { pointerValue = proxyServer.DangerousGetHandle() } });
                // The option list is written into the list buffer as a plain struct copy, with
                // false because the buffer holds no earlier structure to release.
                Marshal.StructureToPtr(Create.OptionList(options), list.DangerousGetHandle(), false);

                InternetSafeHandle.SystemWide.SetOption(InternetOption.INTERNET_OPTION_PER_CONNECTION_OPTION, list.DangerousGetHandle(), list.Size);
                // The settings-changed notice and then the refresh follow the set, so WinINet
                // reloads the values that were just written.
                InternetSafeHandle.SystemWide.TouchOption(InternetOption.INTERNET_OPTION_SETTINGS_CHANGED);
                InternetSafeHandle.SystemWide.TouchOption(InternetOption.INTERNET_OPTION_REFRESH);
            }
        }
    }
}
