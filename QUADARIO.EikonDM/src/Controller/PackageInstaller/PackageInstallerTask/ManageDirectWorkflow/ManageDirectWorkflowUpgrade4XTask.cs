/*
 * Lets the web install accept an empty download list: instead of throwing the download error it
 * logs "No Update", and ManageWebInstall goes on to write a DirectWorkflow.xml that has no run
 * tasks.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow
{
    internal class ManageDirectWorkflowUpgrade4XTask : ManageDirectWorkflowTask
    {
        internal override void ValidateDowloadedList(List<string> downloadList)
        {
            using (new BlocLog("ManageDirectWorkflowUpgrade4XTask.ValidateDowloadedList"))
            {
                if (downloadList.Count == 0)
                {
                    ObjectProvider.GetInstance<ILogger>().Trace("No Update");
                }
            }
        }
    }
}
