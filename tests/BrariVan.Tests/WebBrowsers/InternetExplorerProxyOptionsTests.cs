/*
 * Builds an unmanaged array of WinINet per-connection options by hand and checks the text that
 * PerConnectionOptionList.Format produces for it. Each option is written with
 * Marshal.StructureToPtr into CoTaskMem memory. The list points at that memory, with the option
 * count taken from the buffer. The expected text shows flags printed as names, numbers printed as
 * decimal and the proxy server read as an ANSI string through its pointer. It also shows the
 * fallback text for an option type the formatter can't read.
 */
using System;
using System.Runtime.InteropServices;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // Reading the per-connection proxy options that WinINet hands back for Internet Explorer.
    public class InternetExplorerProxyOptionsTests
    {
        [Fact]
        public void Option_list_reads_as_flag_names_numbers_and_ansi_strings()
        {
            var proxyServer = Marshal.StringToHGlobalAnsi("proxy.local:8080");
            try
            {
                // The buffer holds exactly four structs. Its Count becomes OptionCount, so Format
                // reads no further than what is written here.
                using (var buffer = new CoTaskMemArraySafeHandle<PerConnectionOptionStruct>(4))
                {
                    var options = new[]
                    {
                        Option(PerConnectionOption.Flags, flags: (int)(PerConnectionOptionFlags.Direct | PerConnectionOptionFlags.Proxy)),
                        Option(PerConnectionOption.ProxyServer, pointer: proxyServer),
                        Option(PerConnectionOption.AutoconfigReloadDelayMins, flags: 30),
                        Option((PerConnectionOption)42, flags: 1),
                    };
                    var address = buffer.DangerousGetHandle();
                    foreach (var option in options)
                    {
                        // Passing false is right here because the memory is new and holds no
                        // earlier structure to free. The address then steps by one struct size to
                        // the next slot.
                        Marshal.StructureToPtr(option, address, false);
                        address += Marshal.SizeOf(typeof(PerConnectionOptionStruct));
                    }

                    var list = new PerConnectionOptionList { OptionCount = buffer.Count, pOptions = buffer.DangerousGetHandle() };

                    // Options are printed by their numeric type in the order written, and each one
                    // is followed by ", ".
                    Assert.Equal(
                        "Option list with 4 options: { {\"1\": \"Direct, Proxy\"}, {\"2\": \"proxy.local:8080\"}, {\"7\": \"30\"}, {\"42\": \"Value can not be readed\"}, }",
                        list.Format());
                }
            }
            finally
            {
                // The string is freed in finally, after the buffer has been disposed, because the
                // ProxyServer option only holds its pointer.
                Marshal.FreeHGlobal(proxyServer);
            }
        }

        /// <summary>
        /// Only one of the two value fields is set: the pointer when one is given, otherwise the
        /// number. A zero pointer therefore always means a numeric option.
        /// </summary>
        private static PerConnectionOptionStruct Option(PerConnectionOption type, int flags = 0, IntPtr pointer = default(IntPtr))
        {
            var option = new PerConnectionOptionStruct { optionType = (int)type };
            if (pointer != IntPtr.Zero)
            {
                option.Value.pointerValue = pointer;
            }
            else
            {
                option.Value.flagValue = flags;
            }

            return option;
        }
    }
}
