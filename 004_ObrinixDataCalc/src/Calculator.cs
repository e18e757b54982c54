using System;
using System.Runtime.InteropServices;
namespace Obrinix.Data.Calc
{
 public class Calculator : IDisposable
 {
  private static Calculator m_instance = null;
  public static Calculator GetInstance()
  {
   if(Calculator.m_instance == null)
   {
    Calculator.m_instance = new Calculator();
   }
   return Calculator.m_instance;
  }
  private void ReleaseManaged()
  {
  }
  private void ReleaseUnmanaged()
  {
  }
  /// <summary>
  /// Private, so GetInstance is the only way to get an instance.
  /// </summary>
  private Calculator()
  {
  }
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
  }
  public void Dispose()
  {
   this.Dispose(true);
   // Keeps any finalizer, including one in a derived class, from running again after this explicit
   // release.
   GC.SuppressFinalize(this);
  }
 }
}
