/*
 * System.Exception subtype carrying only an ErrorCode; no message is passed, so Message holds the
 * framework's default text.
 */
using System;

namespace QUADARIO.EikonDM.EikonDMException.Update
{
    class FailedToCheckUpdateException : Exception
    {
        public int ErrorCode { get; private set; }

        public FailedToCheckUpdateException(int errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
