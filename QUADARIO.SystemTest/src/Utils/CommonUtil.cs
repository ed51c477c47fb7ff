/*
 * Static helpers that read the product version, test launch switches on the process command line,
 * and block on a task while the dispatcher loop keeps running. Version checks read a configuration
 * property first and fall back to a second lookup, defaulting to 0.0 so that comparisons still
 * work when neither gives a value. The command-line tests are plain case-sensitive substring
 * searches.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QUADARIO.SystemTest.Utils
{ 
#region CommonUtil

    /// <summary>
    /// Some common utility/code
    /// </summary>
    public static class CommonUtil
    {                
        /// <summary>
        /// Is the current Eikon running newer than the given version
        /// </summary>
        public static bool IsRunningEikonNewerThan(string version)
        {
            // Returns true when the current version is equal to or above the given one, e.g.
            // current 12.3.1 against "12.3" gives true; a null or malformed string throws inside
            // the try, is logged and yields false.
            try
            {
                Version checkVersion = new Version(version);
                if (GetEikonVersion() >= checkVersion)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Trace("OperatingSystem.IsRunningEikonNewerThan() - Exception with {0}", e.Message);
            }

            return false;
        }

        public static Version GetEikonVersion()
        {
            // Kept when both sources are empty or parsing fails, so a missing version compares
            // below any real one.
            Version currentVersion = new Version("0.0");
            try
            {
                string currentVersionString = Kobra.GetKobraConfigPropertyValue("RDE_PRODUCT_MSIPRODUCTVERSION");
                if (!String.IsNullOrEmpty(currentVersionString))
                {
                    currentVersion = new Version(currentVersionString);
                }
                else
                {
                    currentVersionString = Kobra.GetCurrentEikonVersion();
                    if (!string.IsNullOrEmpty(currentVersionString))
                    {
                        currentVersion = new Version(currentVersionString);
                    }
                }
            }
            catch (Exception)
            {
                Logger.Trace("OperatingSystem.GetEikonVersion() - Can not read RDE_PRODUCT_MSIPRODUCTVERSION");
            }

            return currentVersion;
        }

        public static bool IsRunningInStandaloneVersion()
        {
            string commandLine = Environment.CommandLine ?? String.Empty;
            return commandLine.Contains("_systemTestStandAlone=true");
        }

        public static bool IsSilentMode()
        {
            string commandLine = Environment.CommandLine ?? String.Empty;
            return commandLine.Contains("_silentMode=1");
        }

        public static bool IsCalledByInstaller()
        {
            string commandLine = Environment.CommandLine ?? String.Empty;
            return commandLine.Contains("_calledByInstaller=1");
        }

        public static bool IsRunningByInstaller()
        {
            string commandLine = Environment.CommandLine ?? String.Empty;
            return commandLine.Contains("_calledByInstaller=1") ||
                   commandLine.Contains("_execute=CHECKUPDATEMANUAL") || commandLine.Contains("_execute=CHECKUPDATE");
        }

        public static bool IsRunningByCheckUpdate()
        {
            string commandLine = Environment.CommandLine;
            return commandLine.Contains("_execute=CHECKUPDATEMANUAL") || commandLine.Contains("_execute=CHECKUPDATE");
        }

        public static bool IsRunningSystemTest()
        {
            string commandLine = Environment.CommandLine;
            return commandLine.Contains("_startPage=Diagnostics_PAGE");
        }

        public static void WaitWithPumping(this Task task)
        {
            if (task == null)
                return;

            try
            {
                // The nested frame keeps processing dispatcher messages on this thread while the
                // task runs; the continuation clears Continue so PushFrame returns once the task
                // ends, whether it succeeded, failed or was cancelled.
                var nestedFrame = new System.Windows.Threading.DispatcherFrame();
                task.ContinueWith(_ => nestedFrame.Continue = false);
                System.Windows.Threading.Dispatcher.PushFrame(nestedFrame);
                // The task has already finished here, so Wait returns at once, rethrowing any
                // fault that the empty catch then discards.
                task.Wait();
            }
            catch (Exception)
            {
            }
        }

        public static void WaitWithPumping(int millisecond)
        {
            if (millisecond <= 0)
                return;

            // The sleep runs in a separate task, so only that worker blocks while the caller keeps
            // pumping messages until the delay ends.
            Task task = Task.Factory.StartNew(() => System.Threading.Thread.Sleep(millisecond));
            WaitWithPumping(task);
        }
    }
#endregion

}
