/*
 * Holds an ANSI copy of a string in global memory; StringToHGlobalAnsi allocates it and
 * FreeHGlobal frees it on release.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    internal class HGlobalAnsiSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public HGlobalAnsiSafeHandle(string sourceString)
            : base(true)
        {
            try
            {
                // Length is the managed character count, which can differ from the ANSI byte
                // count. A null string throws here before any memory is allocated.
                Length = sourceString.Length;
                SourceString = sourceString;
                SetHandle(Marshal.StringToHGlobalAnsi(sourceString));
            }
            catch (Exception)
            {
                Dispose(true);
                throw;
            }
        }

        public string SourceString { get; private set; }

        public int Length { get; private set; }


        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
