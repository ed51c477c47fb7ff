/*
 * Has the shape of Marshal.GetLastWin32Error, returning the last Win32 error code as an int.
 */
namespace QUADARIO.EikonDM.Tools.Runtime
{
    interface IMarshal
    {
        int GetLastWin32Error();
    }
}
