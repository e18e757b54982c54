/*
 * Exception that carries one unsigned error code; FATALERROR_NEED_INITIALIZATION is one predefined
 * value for that code.
 */
using System;

namespace Obrinix.Common.Exception
{
	public class NvrException : System.SystemException
	{
		public NvrException(UInt32 error)
			: base()
		{
			ErrorCode = error;
		}

		public UInt32 ErrorCode { get; private set; }
		public const UInt32 FATALERROR_NEED_INITIALIZATION = 0xDEADBEEF;
	}
}
