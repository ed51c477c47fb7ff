/*
 * Exposes the Win32 GetBinaryType function, which reports whether a file is executable and of what
 * binary kind.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;

using System.Management;

namespace QUADARIO.SystemTest.Utils
{
    public class ExecutableTypeUtil
    {      
        [DllImport("kernel32.dll")]
        public static extern bool GetBinaryType(string lpApplicationName, out BinaryType lpBinaryType);
    }
}
