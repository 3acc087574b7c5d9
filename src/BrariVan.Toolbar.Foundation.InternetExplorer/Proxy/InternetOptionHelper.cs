/*
 * Sets one WinINet option on a session opened for the current process. An optional integer is
 * passed through a temporary COM task memory buffer. Failures are logged as warnings and not
 * rethrown, and the buffer is freed in every case.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    public class InternetOptionHelper
    {
        private static ILog Log = LogManager.GetLogger<InternetOptionHelper>();

        public static void SetOption(InternetOption settingCode, int? option)
        {

            using (var handle = InternetSafeHandle.Open(Process.GetCurrentProcess().ProcessName))
            {
                IntPtr pArray = IntPtr.Zero;
                try
                {
                    int bufferLength = 0;
                    // A null option sends a zero pointer with length zero; otherwise a four-byte
                    // buffer holds the value.
                    if (option != null)
                    {
                        bufferLength = sizeof(int);
                        pArray = Marshal.AllocCoTaskMem(bufferLength);
                        Marshal.WriteInt32(pArray, option.Value);
                    }

                    handle.SetOption(settingCode, pArray, bufferLength);
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to set options with", ex);
                }
                finally
                {
                    try
                    {
                        // pArray stays zero when no allocation happened, and then nothing is
                        // freed.
                        if (pArray != IntPtr.Zero)
                        {
                            Marshal.FreeCoTaskMem(pArray);
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Warn("Failed to set options release unmanaged object", exc);
                    }
                }
            }
        }
    }
}
