using System;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDMEXE
{
    /// <summary>
    /// Helper class used to call Eikon entry function in unmanaged code.
    /// </summary>
    public class RDMC
    {
        /// <summary>
        /// Execute returns the native EikonMain result unchanged, so only the two platform calls
        /// are limited to these two values.
        /// </summary>
        static int ErrorCode_NoError = 0;

        static int ErrorCode_Error = 1;

        /// <summary>
        /// Import Eikon entry function in unmanaged code.
        /// </summary>
        /// <param name="inst">Current process handle.</param>
        /// <param name="prev">Previous process handle.</param>
        /// <param name="cmdline">Command line to launch Eikon</param>
        /// <param name="show">Window show function.</param>
        /// <returns>Eikon start error code: 0 = No error, 1 = Error</returns>
        [System.Runtime.InteropServices.DllImport("RDMC.dll",
         EntryPoint = "EikonMain",
         CharSet = System.Runtime.InteropServices.CharSet.Unicode,
         SetLastError = true,
         CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int EikonMain(IntPtr inst, IntPtr prev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string cmdline, int show);

        /// <summary>
        /// The public wrapper of the same name overloads this import by parameter list. All three
        /// imports take the same four arguments and use the Cdecl convention.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("RDMC.dll",
        EntryPoint = "ConnectToPlatform",
        CharSet = System.Runtime.InteropServices.CharSet.Unicode,
        SetLastError = true,
        CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int ConnectToPlatform(IntPtr inst, IntPtr prev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string cmdline, int show);

        [System.Runtime.InteropServices.DllImport("RDMC.dll",
        EntryPoint = "DisconnectFromPlatform",
        CharSet = System.Runtime.InteropServices.CharSet.Unicode,
        SetLastError = true,
        CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int DisconnectFromPlatform(IntPtr inst, IntPtr prev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string cmdline, int show);
        /// <summary>
        /// Initializes a new instance of the <see cref="RDMC"/> class. Default constructor.
        /// </summary>
        private RDMC()
        {

        }
        /// <summary>
        /// This method is used to start Eikon in unmanaged code mode.
        /// </summary>
        /// <param name="commandArgs">List of arguments.</param>
        public static int Execute(string[] commandArgs)
        {
            // The file check looks only in the entry assembly's folder. A missing RDMC.dll there
            // returns ErrorCode_Error without calling native code.
            string curExePath = System.Reflection.Assembly.GetEntryAssembly().Location;
         
            curExePath = Path.GetDirectoryName(curExePath);
            curExePath = Path.Combine(curExePath, "RDMC.dll");
            
            if (!File.Exists(curExePath))
            {
                return ErrorCode_Error;
            }
            int nRetVal = ErrorCode_NoError;
            try
            {
                // The module handle of this assembly is passed as inst. The prev argument is
                // always IntPtr.Zero.
                IntPtr instPtr = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                string cmdline = string.Empty;
                if (commandArgs != null)
                {
                    for (int i = 0; i < commandArgs.Length; i++)
                    {
                        // Arguments are joined by single spaces with no quoting. For example,
                        // {"a", "b c"} becomes "a b c", and a null or empty array gives an empty
                        // command line.
                        cmdline += (i == 0 ? string.Empty : " ") + commandArgs[i];
                    }
                }
                else
                {
                    cmdline = "";
                }

                int ret = EikonMain(instPtr, IntPtr.Zero, cmdline, 0); // Number 0 is translated in unmanation code to the value SW_HIDE.

                // Any native value, including codes other than 0 and 1, is returned to the caller
                // as is.
                nRetVal = ret;
            }
            catch (BadImageFormatException)
            {
                // BadImageFormatException covers a DLL built for another bitness.
                // EntryPointNotFoundException covers a missing export. Any other exception from
                // the call propagates.
                nRetVal = ErrorCode_Error;
            }
            catch (EntryPointNotFoundException)
            {
                nRetVal = ErrorCode_Error;
            }
            return nRetVal;
        }

        /// <summary>
        /// This method is used to connect to the platform in unmanaged code mode.
        /// </summary>
        /// <param name="commandArgs">List of arguments.</param>
        public static int ConnectToPlatform(string[] commandArgs)
        {
            string curExePath = System.Reflection.Assembly.GetEntryAssembly().Location;

            curExePath = Path.Combine(Path.GetDirectoryName(curExePath), "RDMC.dll");

            if (!File.Exists(curExePath))
            {
                return ErrorCode_Error;
            }
            int nRetVal = ErrorCode_NoError;
            try
            {
                IntPtr instPtr = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                string cmdline = string.Empty;
                if (commandArgs != null)
                {
                    for (int i = 0; i < commandArgs.Length; i++)
                    {
                        cmdline += (i == 0 ? string.Empty : " ") + commandArgs[i];
                    }
                }
                else
                {
                    cmdline = "";
                }
                int ret = ConnectToPlatform(instPtr, IntPtr.Zero, cmdline, 0); // Number 0 is translated in unmanation code to the value SW_HIDE.

                // Any nonzero native result collapses to ErrorCode_Error.
                nRetVal = ret == 0 ? ErrorCode_NoError : ErrorCode_Error;
            }
            catch (BadImageFormatException)
            {
                nRetVal = ErrorCode_Error;
            }
            catch (EntryPointNotFoundException)
            {
                nRetVal = ErrorCode_Error;
            }
            return nRetVal;
        }

        /// <summary>
        /// This method is used to disconnect from the platform in unmanaged code mode.
        /// </summary>
        /// <param name="commandArgs">List of arguments.</param>
        public static int DisconnectFromPlatform(string[] commandArgs)
        {
            string curExePath = System.Reflection.Assembly.GetEntryAssembly().Location;

            curExePath = Path.Combine(Path.GetDirectoryName(curExePath), "RDMC.dll");

            if (!File.Exists(curExePath))
            {
                return ErrorCode_Error;
            }
            int nRetVal = ErrorCode_NoError;
            try
            {
                IntPtr instPtr = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                string cmdline = string.Empty;
                if (commandArgs != null)
                {
                    for (int i = 0; i < commandArgs.Length; i++)
                    {
                        cmdline += (i == 0 ? string.Empty : " ") + commandArgs[i];
                    }
                }
                else
                {
                    cmdline = "";
                }
                int ret = DisconnectFromPlatform(instPtr, IntPtr.Zero, cmdline, 0); // Number 0 is translated in unmanation code to the value SW_HIDE.

                nRetVal = ret == 0 ? ErrorCode_NoError : ErrorCode_Error;
            }
            catch (BadImageFormatException)
            {
                nRetVal = ErrorCode_Error;
            }
            catch (EntryPointNotFoundException)
            {
                nRetVal = ErrorCode_Error;
            }
            return nRetVal;
        }

        /// <summary>
        /// Set by startup only after ConnectToPlatform returns 0. It decides whether
        /// DisconnectFromPlatform is called on exit.
        /// </summary>
        public static bool IsSignedOn = false;

        /// <summary>
        /// Startup sets this to false when "_sso=0" appears on the command line.
        /// </summary>
        public static bool IsSignOnRequired = true;
        /// <summary>
        /// Startup sets this to true when "_silentMode=1" appears on the command line.
        /// </summary>
        public static bool IsSilentMode = false;
    }

}
