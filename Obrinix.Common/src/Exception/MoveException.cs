/*
 * Exception that carries a MoveEvent code and an optional integer error that defaults to 0; both
 * are fixed when it is constructed.
 */
using System;
using Obrinix.Common.Move;

namespace Obrinix.Common.Exception
{
    public class MoveException : System.SystemException
    {
        public MoveException(MoveEvent code, Int32 error = 0)
            : base()
        {
            EventCode = code;
            ErrorCode = error;
        }

        public MoveEvent EventCode { get; private set; }
        public Int32 ErrorCode { get; private set; }
    }
}
