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
  /// <summary>
  /// Token for the recorder's X-DTVToken header over the first <paramref name="length"/> bytes of
  /// <paramref name="data"/> (pin + command path + POST body).
  /// Stand-in: the recorder's own token routine (native code, a vendor secret) is not in the files, so
  /// this computes a plain SHA-256 digest of those bytes as lower-case hex. A real recorder will not
  /// accept it; the recorder stand-in may check it the same way.
  /// </summary>
  public string ComputeToken(byte[] data, int length)
  {
   using(var sha = System.Security.Cryptography.SHA256.Create())
   {
    byte[] hash = sha.ComputeHash(data, 0, length);
    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
   }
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
