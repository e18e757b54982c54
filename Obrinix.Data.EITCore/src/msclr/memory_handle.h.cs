/*
 * Owns a native buffer pointer and releases it by passing _ptr to Module1.ikj when disposed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
namespace msclr
{
    namespace interop
    {
        internal class NativeBuffer : msclr.interop.context_node_base, System.IDisposable
        {
            private unsafe sbyte* _ptr;
            private unsafe void DestroyBuffer()
            {
                Module1.ikj(((void*)this._ptr));
            }
            private unsafe void FreeBuffer()
            {
                Module1.ikj(((void*)this._ptr));
            }
            [HandleProcessCorruptedStateExceptions]
            protected virtual unsafe void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Module1.ikj(((void*)this._ptr));
                }
                else
                {
                    this.FreeBuffer();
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
