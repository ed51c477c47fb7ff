/*
 * A property bag carrying an error code, a baseline version and a message from install validation.
 */
using System;

namespace QUADARIO.EikonDM.Data
{
    internal class ValidateInstallWorkflowResult
    {
        public ValidateInstallWorkflowResult()
        {

        }

        public Int32 ErrorCode { get; set; }

        public string BaselineVersion { get; set; }

        public string Message { get; set; }
    }
}
