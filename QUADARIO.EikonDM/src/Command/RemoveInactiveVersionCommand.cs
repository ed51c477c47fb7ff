/*
 * Removes inactive product versions, guarded by a system-wide named mutex keyed on the install ID
 * so only one deployment runs at a time. Execute first records whether a per-machine install lacks
 * admin rights, then tries to create and own the mutex. It returns CANCELLED when another holder
 * exists and REMOVE_INACTIVE_VERSION for the no-admin case or a failed removal.
 */
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Log;
using System.Security.AccessControl;
using System.Threading;
using System.Security.Principal;
using QUADARIO.EikonDM.UI;
using System.Reflection;

namespace QUADARIO.EikonDM.Command
{
    public class RemoveInactiveVersionCommand : ICommand
    {
        #region Export & Import

        public string GetName() { return string.Empty; }
        public string GetHelp() { return string.Empty; }
        public string GetExample() { return string.Empty; }

        public string ExportToXML()
        {
            return string.Empty;
        }

        #endregion Export & Import

        /// <summary>
        /// Cached from the IEikonDM passed to Initialize; Execute relies on logger being set, so
        /// Initialize must run first.
        /// </summary>
        private bool initialized;
        private IEikonDM theEikonDM;
        private IXmlUtilities xmlUtilities;
        private IFileUtilities fileUtilities;
        private ILogger logger;

        public int Exec(IEikonDM theEikonDM)
        {
            return (int)Error.SUCCESS;
        }

        /// <summary>
        /// Stores references to the host's utilities; Execute calls it lazily on the first run.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            this.theEikonDM = theEikonDM;
            fileUtilities   = theEikonDM.fileUtilities;
            xmlUtilities    = theEikonDM.xmlUtilities;
            logger          = theEikonDM.logger;
            initialized     = true;
        }

        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var log = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                var retValue = (int)Error.SUCCESS;

                if (!initialized) Initialize(theEikonDM);

                // This only sets the error code; the mutex is still attempted below, so a busy
                // mutex reports CANCELLED even for a non-admin user.
                if (theEikonDM.PerMachine && !theEikonDM.UserIsAdmin)
                {
                    logger.Error(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));
                    retValue = (int)Error.CANCELLED__BY_NO_ADMIN_RIGHT;
                }

                bool created;
                // The Global\ prefix makes the mutex name visible across all sessions, so a
                // deployment running under another user with the same install ID is detected.
                var eventName = @"Global\" + theEikonDM.InstallID;
                // The world SID gets FullControl so processes under any account can open the same
                // named mutex.
                var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                var securitySettings = new MutexSecurity();
                securitySettings.AddAccessRule(allowEveryoneRule);

                // The mutex is requested with initial ownership, and created tells whether this
                // call made it rather than opening an existing one.
                using (new Mutex(true, eventName, out created, securitySettings))
                {
                    // An existing mutex means another deployment with the same install ID is
                    // running.
                    if (!created)
                    {
                        theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                        return (int)Error.CANCELLED;
                    }

                    // Because of short-circuiting, RemoveInactiveVersion is never called when the
                    // admin check failed; an empty string is passed as its argument.
                    if (retValue == (int)Error.SUCCESS && theEikonDM.RemoveInactiveVersion(""))
                        return retValue;

                    // Covers both the no-admin case and a removal that returned false.
                    return (int)Error.REMOVE_INACTIVE_VERSION;
                }
            }
        }
    }
}
