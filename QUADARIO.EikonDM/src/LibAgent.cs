/*
 * Hands a command line to the native AppLibAgent.dll placed next to the entry assembly. Execute
 * joins the arguments with single spaces and calls the DLL's EikonMain export with this module's
 * instance handle, returning its result; a missing DLL or a load or entry-point failure gives -2.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM
{
    class LibAgent
    {
        /// <summary>
        /// AppLibAgent.dll Entry Point
        /// </summary>
        [DllImport("AppLibAgent.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern int EikonMain(IntPtr inst, IntPtr prev, [MarshalAs(UnmanagedType.LPWStr)] string cmdline, int show);
        
        /// <summary>
        /// Command-line flag strings exposed as read-only fields.
        /// </summary>
        public static readonly string ARGUMENT = "--libagent";
        public static readonly string ARGUMENT_SERVICE = "--libagentservice";

        /// <summary>
        /// Execution
        /// </summary>
        public static int Execute(string[] commandArgs)
        {
            // AppLibAgent.dll -> Current Assembly Path + AppLibAgent.dll
            string libagentDll = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // The DLL is looked up only in the entry assembly's folder, not through the normal
            // search path.
            libagentDll = Path.Combine(libagentDll, "AppLibAgent.dll");

            if (File.Exists(libagentDll))
            {
                try
                {
                    // The module handle stands in for the instance handle that a WinMain-style
                    // entry point expects.
                    IntPtr inst = Marshal.GetHINSTANCE(typeof(LibAgent).Module);

                    // Commande
                    string args = string.Empty;
                    // Arguments are joined without quoting, so ["a", "b c"] becomes "a b c" and
                    // the original boundaries are lost.
                    if (commandArgs != null)
                    {
                        int i;
                        for (i = 0; i < commandArgs.Length; ++i)
                            args += (i==0?string.Empty:" ") + commandArgs[i];
                    }
                    else args = "";

                    // No previous instance is passed, and the show flag is 0.
                    return EikonMain(inst, IntPtr.Zero, args, 0);
                }
                catch (BadImageFormatException ex)
                {
                    // Raised when the DLL cannot be loaded as an image for this process, for
                    // example an architecture mismatch; exceptions other than the two caught here
                    // propagate.
                    Logger.Instance.Warning("There is an exception occur during the call to compression library : {0}", ex.Message);
                    return -2;
                }
                catch (EntryPointNotFoundException ex)
                {
                    Logger.Instance.Warning("There is an exception occur during the call to compression library : {0}", ex.Message);
                    return -2;
                }
            }

            // Reached only when the DLL file does not exist.
            return -2;
        }
    }
}
