/*
 * Empty event data type that adds no fields beyond EventArgs.
 */
using System;

namespace QUADARIO.EikonDM.Controller
{
    class StartProcessingEventArgs : EventArgs
    {
    }
}
