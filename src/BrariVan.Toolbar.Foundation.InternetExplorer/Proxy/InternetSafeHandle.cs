/*
 * Wraps a WinINet handle and closes it with InternetCloseHandle on release. SetOption and
 * QueryOption call the native functions; on failure they log the last Win32 error and throw it as
 * a Win32Exception. Open starts a session that uses the preconfigured settings. SystemWide holds a
 * zero handle, which WinINet treats as a target for the global settings instead of one session.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Common.Logging;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet;
using Microsoft.Win32.SafeHandles;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{

    public class InternetSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public static readonly InternetSafeHandle SystemWide = CreateSystemWideInternetSafeHandle();

        private static readonly ILog Log = LogManager.GetLogger<InternetSafeHandle>();

        private static InternetSafeHandle CreateSystemWideInternetSafeHandle()
        {
            var internetSafeHandle = new InternetSafeHandle();
            // This base class counts a zero handle as invalid, so ReleaseHandle is not called for
            // it on dispose.
            internetSafeHandle.SetHandle(IntPtr.Zero);
            return internetSafeHandle;
        }

        public InternetSafeHandle()
            :base(true)
        {
                
        }

        public void SetOption(InternetOption optionToSet, IntPtr objectToSet, int objectSize)
        {
            if (!NativeMethods.InternetSetOption(handle, optionToSet, objectToSet, objectSize))
            {
                var errorCode = Marshal.GetLastWin32Error();
             
                Log.InfoFormat("Fail to set option {0} with errror code {1}", optionToSet, errorCode);
                throw new Win32Exception(errorCode);
            }
        }

        public void TouchOption(InternetOption optionToTouch)
        {
            Log.DebugFormat("Try to touch option {0}", optionToTouch);
            // Sends the option with no buffer and zero length, for options that carry no data.
            SetOption(optionToTouch, IntPtr.Zero, 0);
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.InternetCloseHandle(handle);
        }

        public void QueryOption(InternetOption option, ref PerConnectionOptionList optionList, int optionListSizeInBytes)
        {
            // On success optionList is filled in place. The size is passed by reference, but the
            // updated value is not returned to the caller.
            if (NativeMethods.InternetQueryOption(DangerousGetHandle(), option, ref optionList, ref optionListSizeInBytes))
            {
                return;
            }

            var errorCode = Marshal.GetLastWin32Error();
            Log.InfoFormat("Fail to query option {0} with error code {1}", option, errorCode);
            throw new Win32Exception(errorCode);
        }


        public static InternetSafeHandle Open(string agent)
        {
            return NativeMethods.InternetOpen(agent, NativeMethods.InternetOpenType.PreConfig, null, null, 0);
        }
    }

}
