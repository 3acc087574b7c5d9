/*
 * Owns a block of COM task memory sized for one or more values of T and frees it with
 * FreeCoTaskMem when the handle is released; the array subclass also records the element count.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    public class CoTaskMemSafeHandle<T>:SafeHandleZeroOrMinusOneIsInvalid
    {
        public CoTaskMemSafeHandle()
            :this(1)
        {

        }

        protected CoTaskMemSafeHandle(int count)
            : base(true)
        {
            try
            {
                // The byte size is the marshaled size of T times count, so count 3 of a 12-byte
                // struct gives 36.
                var objSize = Marshal.SizeOf(typeof(T))*count;
                Size = objSize;
                SetHandle(Marshal.AllocCoTaskMem(Size));
            }
            catch (Exception)
            {
                Dispose(true);
                throw;
            }

        }

        public int Size { get; private set; }

        protected override bool ReleaseHandle()
        {
            Marshal.FreeCoTaskMem(handle);
            return true;
        }
    }

    public class CoTaskMemArraySafeHandle<T> : CoTaskMemSafeHandle<T>
    {
        public int Count { get; private set; }

        public CoTaskMemArraySafeHandle(int count)
            : base(count)
        {
            Count = count;
        }

    }
}
