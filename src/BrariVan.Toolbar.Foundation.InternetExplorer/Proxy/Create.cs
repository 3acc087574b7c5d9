/*
 * Fills a COM task memory array with per-connection option structs, and builds the native option
 * list that points at that array.
 */
using System.Runtime.InteropServices;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    internal static class Create
    {
        public static readonly Option Option = new Option();
        public static PerConnectionOptionList OptionList(CoTaskMemArraySafeHandle<PerConnectionOptionStruct> optionsArraySafeHandle)
        {
            // Size is the list's own marshaled size, and OptionCount is the element count stored
            // on the array handle.
            return new PerConnectionOptionList()
              {
                  pOptions = optionsArraySafeHandle.DangerousGetHandle(),
                  Size = Marshal.SizeOf(typeof(PerConnectionOptionList)),
                  Connection = System.IntPtr.Zero,
                  OptionCount = optionsArraySafeHandle.Count,
                  OptionError = 0
              };
        }

        public static void OptionsSafeArray(CoTaskMemArraySafeHandle<PerConnectionOptionStruct> bufferSafeHandle, params PerConnectionOptionStruct[] optionsStruct)
        {
            var ip = bufferSafeHandle.DangerousGetHandle();
            foreach (var option in optionsStruct)
            {
                // fDeleteOld is false because the new buffer holds no earlier structures to free;
                // each write then moves forward by one marshaled struct size.
                Marshal.StructureToPtr(option, ip, false);
                ip += Marshal.SizeOf(option);
            }
        }
    }
}
