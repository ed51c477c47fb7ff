/*
 * Wraps three exports of the native RDMC.dll behind a lazily created single instance. Each public
 * method first checks that the DLL sits beside the entry executable and joins the argument array
 * into one command line. It then calls the matching export and turns any exception into a logged
 * warning and the -2 failure code. Execute passes the native result through unchanged and then
 * records usage, while the connect and disconnect calls reduce every result to 0 or -2.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Wrapper class for RDMC.dll
    /// </summary>
    public class RDMC : IRDMC
    {
        /// <summary>
        /// Zero is the native success code; -2 is returned for every failure the wrapper detects
        /// itself and, in the connect and disconnect calls, for any nonzero native result.
        /// </summary>
        private const int ExitCodeSuccess = 0;
        private const int ExitCodeExecuteFailed = -2;

        /// <summary>
        /// Created on the first read of Instance; the private constructor makes that property the
        /// only way to get the wrapper.
        /// </summary>
        private static RDMC _instance;

        public static RDMC Instance
        {
            get { return _instance ?? (_instance = new RDMC()); }
        }

        /// <summary>
        /// All three exports share a WinMain-like shape: a module handle, a previous instance
        /// (always passed as zero), one wide command line and a show flag (always 0 here).
        /// </summary>
        [DllImport("RDMC.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int EikonMain(IntPtr inst, IntPtr prev, [MarshalAs(UnmanagedType.LPWStr)] string cmdline, int show);

        [DllImport("RDMC.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ConnectToPlatform(IntPtr inst, IntPtr prev, [MarshalAs(UnmanagedType.LPWStr)] string cmdline, int show);

        [DllImport("RDMC.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int DisconnectFromPlatform(IntPtr inst, IntPtr prev, [MarshalAs(UnmanagedType.LPWStr)] string cmdline, int show);

        private RDMC()
        {
        }

        /// <summary>
        /// Execute EDM.
        /// </summary>
        public int Execute(string[] commandArgs)
        {
            // The DLL is looked for beside the entry executable; if it is absent, -2 comes back
            // with no log entry and no native call.
            string rdmcFullPath = Assembly.GetEntryAssembly().Location;

            rdmcFullPath = Path.GetDirectoryName(rdmcFullPath);
            rdmcFullPath = Path.Combine(rdmcFullPath, "RDMC.dll");

            if (File.Exists(rdmcFullPath))
            {
                try
                {
                    IntPtr hInst = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                    string command = string.Empty;
                    // Arguments are joined with single spaces, so {"-a", "x"} becomes "-a x"; a
                    // null array gives an empty command line.
                    if (commandArgs != null)
                    {
                        for (int i = 0; i < commandArgs.Length; i++)
                        {
                            command += (i == 0 ? string.Empty : " ") + commandArgs[i];
                        }
                    }
                    else
                    {
                        command = "";
                    }

                    // The native result is returned as is, unlike ConnectToPlatform and
                    // DisconnectFromPlatform, which map it to 0 or -2.
                    int iResult = EikonMain(hInst, IntPtr.Zero, command, 0);

                    // send app hits after the main application has been finished.
                    if (commandArgs == null || !commandArgs.Any(s => s.ToUpper().Contains("_PLATFORMCONFIG") || s.Contains("_execute=SET_PLATFORM")))
                    {
                        // Usage is skipped if any argument contains _PLATFORMCONFIG in any letter
                        // case, or contains _execute=SET_PLATFORM exactly. A null element makes
                        // ToUpper throw after the native call has already run, and the general
                        // catch then returns -2.
                        AppHitsUtilities.SubmitAppHits("RDMC", string.Empty);
                        AppHitsUtilities.SubmitAppHits("RDMC", "Config");
                        AppHitsUtilities.SaveAppHits();
                    }

                    return iResult;
                }
                catch (BadImageFormatException e)
                {
                    // A BadImageFormatException usually means the DLL's bitness differs from the
                    // process. An EntryPointNotFoundException means the export is missing, and
                    // anything else, such as DllNotFoundException, reaches the last handler.
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch (EntryPointNotFoundException e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during accessing RDMC.dll : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
            }
            else
            {
                return ExitCodeExecuteFailed;
            }
        }

        /// <summary>
        /// Uses the same lookup, joining and error handling as Execute, but calls the
        /// ConnectToPlatform export and records no usage, so callers only ever receive 0 or -2.
        /// </summary>
        public int ConnectToPlatform(string[] commandArgs)
        {
            string rdmcFullPath = Assembly.GetEntryAssembly().Location;
            rdmcFullPath = Path.Combine(FileUtilities.GetParentFolder(rdmcFullPath), "RDMC.dll");

            if (File.Exists(rdmcFullPath))
            {
                try
                {
                    IntPtr hInst = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                    string command = string.Empty;
                    if (commandArgs != null)
                    {
                        for (int i = 0; i < commandArgs.Length; i++)
                        {
                            command += (i == 0 ? string.Empty : " ") + commandArgs[i];
                        }
                    }
                    else
                    {
                        command = "";
                    }

                    // This resolves to the private extern overload, because the argument list
                    // (IntPtr, IntPtr, string, int) matches it rather than this string[] method.
                    int iResult = ConnectToPlatform(hInst, IntPtr.Zero, command, 0);
                    // For example, a native 1 and a native -5 both come back as -2, so the
                    // specific native code is not passed on.
                    return iResult == ExitCodeSuccess
                        ? ExitCodeSuccess
                        : ExitCodeExecuteFailed;
                }
                catch(BadImageFormatException e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch(EntryPointNotFoundException e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch(Exception e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during accessing RDMC.dll : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
            }
            else
            {
                return ExitCodeExecuteFailed;
            }
        }

        /// <summary>
        /// Same as ConnectToPlatform except for the export it calls; the result is again only 0 or
        /// -2.
        /// </summary>
        public int DisconnectFromPlatform(string[] commandArgs)
        {
            string rdmcFullPath = Assembly.GetEntryAssembly().Location;
            rdmcFullPath = Path.Combine(FileUtilities.GetParentFolder(rdmcFullPath), "RDMC.dll");

            if (File.Exists(rdmcFullPath))
            {
                try
                {
                    IntPtr hInst = Marshal.GetHINSTANCE(typeof(RDMC).Module);
                    string command = string.Empty;
                    if (commandArgs != null)
                    {
                        for (int i = 0; i < commandArgs.Length; i++)
                        {
                            command += (i == 0 ? string.Empty : " ") + commandArgs[i];
                        }
                    }
                    else
                    {
                        command = "";
                    }

                    int iResult = DisconnectFromPlatform(hInst, IntPtr.Zero, command, 0);
                    return iResult == ExitCodeSuccess
                        ? ExitCodeSuccess
                        : ExitCodeExecuteFailed;
                }
                catch (BadImageFormatException e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch (EntryPointNotFoundException e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during the call to compression library : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(
                        "There is an exception occur during accessing RDMC.dll : {0}", e.Message);
                    return ExitCodeExecuteFailed;
                }
            }
            else
            {
                return ExitCodeExecuteFailed;
            }
        }
    }
}
