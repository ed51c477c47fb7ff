/*
 * Passes Marshal.GetLastWin32Error through the IMarshal interface.
 */
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.Tools.Runtime
{
    internal class MarshalWrapper : IMarshal
    {
        public int GetLastWin32Error()
        {
            return Marshal.GetLastWin32Error();
        }
    }
}
