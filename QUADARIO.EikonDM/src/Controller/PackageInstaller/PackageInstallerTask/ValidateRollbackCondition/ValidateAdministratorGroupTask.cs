/*
 * Stops the install when the current user is not in the administrators group. The check is a
 * single system-tool call. A failure throws a RollbackException with code -501, a localized
 * message and an ops-console step and status. Otherwise the task returns Passed.
 */
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateRollbackCondition
{
    internal class ValidateAdministratorGroupTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var blocLog = new BlocLog("ValidateAdministratorGroupTask.Run"))
            {
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();

                if (!systemTool.IsUserInAdministratorsGroup())
                {
                    throw new RollbackException(-501, messagesManager.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Insufficient Privileges)"
                    };
                }
                // ReSharper disable once RedundantJumpStatement
                return Passed;
            }
        }
    }
}
