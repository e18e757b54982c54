/*
 * Exception that carries only a WritingEvent code, set in the constructor and read-only after
 * that.
 */
using Obrinix.Common.Move;

namespace Obrinix.Common.Exception
{
    public class WritingException : System.SystemException
    {

        public WritingException(WritingEvent code)
            : base()
        {
            EventCode = code;
        }

        public WritingEvent EventCode { get; private set; }
    }
}
