/*
 * Copies a managed string into unmanaged memory as UTF-16 and frees that memory on dispose. The
 * constructor allocates with Marshal.StringToHGlobalUni, keeps the handle in _ip and writes the
 * same address into the caller's char* slot. The caller then reads the native copy while this
 * object owns it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
namespace msclr
{
    namespace interop
    {
        internal class UnmanagedString : msclr.interop.context_node_base, System.IDisposable
        {
            private System.IntPtr _ip;
            public unsafe UnmanagedString(char** _to_object, string _from_object)
            {
                // A null string yields IntPtr.Zero, so the caller's slot gets a null pointer and
                // FreeString skips the free.
                this._ip = Marshal.StringToHGlobalUni(_from_object);
                (*_to_object) = ((char*)this._ip);
            }
            private void DestroyString()
            {
                this.FreeString();
            }
            private void FreeString()
            {
                if (this._ip != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this._ip);
                }
            }
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.FreeString();
                }
                else
                {
                    this.FreeString();
                }
            }
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
