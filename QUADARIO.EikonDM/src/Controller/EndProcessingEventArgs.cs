/*
 * Event data that carries the integer return code for the end of processing.
 */
using System;

namespace QUADARIO.EikonDM.Controller
{
    class EndProcessingEventArgs : EventArgs
    {
        public int ReturnCode;
    }
}
