/*
 * Collects objects that must be released together and disposes them when the context is disposed.
 * Entries go into _clean_up_list, and CleanUp walks that list in insertion order, disposing each
 * entry that implements IDisposable and skipping the rest.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
namespace msclr
{
    namespace interop
    {
        internal class marshal_context : System.IDisposable
        {
            internal System.Collections.Generic.LinkedList<object> _clean_up_list;
            public marshal_context()
            {
                this._clean_up_list = new System.Collections.Generic.LinkedList<object>();
            }
            private void CleanUp()
            {
                System.Collections.Generic.LinkedList<object>.Enumerator enumerator;
                System.IDisposable disposable;
                enumerator = this._clean_up_list.GetEnumerator();
                // Calling MoveNext once before the do-while means an empty list is left untouched.
                if (enumerator.MoveNext())
                {
                    do
                    {
                        disposable = (enumerator.Current as System.IDisposable);
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    } while (enumerator.MoveNext());
                }
            }
            /// <summary>
            /// Only an explicit Dispose call, which passes true, releases entries. When false is
            /// passed, nothing is touched.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.CleanUp();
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
