/*
 * Groups an error category, a numeric code and an optional exception, so that one object can
 * describe a failure during initial setup.
 */
using System;
using Obrinix.Common;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public class InitializeSettingErrorData
    {
        public InitializeSettingErrorType ErrorType
        {
            get;
            set;
        }
        public int ErrorCode
        {
            get;
            set;
        }
        public Exception ErrorException
        {
            get;
            set;
        }

        /// <summary>
        /// `e` may be omitted, leaving `ErrorException` null when only the code describes the
        /// failure.
        /// </summary>
        public InitializeSettingErrorData(InitializeSettingErrorType errortype, int errorCode, Exception e = null)
        {
            this.ErrorType = errortype;
            this.ErrorCode = errorCode;
            this.ErrorException = e;
        }
    }
}
