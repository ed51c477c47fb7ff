/*
 * Runs a second install workflow read from InstallWorkflow.xml in the extracted folder, passing it
 * to the install workflow controller. Run never returns normally: it always throws
 * SmallEikonDmException. When the controller result is 0, the exception carries code 10 and a
 * rerun message. Any other result gives code -801 with the ERROR_WHILE_RERUN message.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForSmallEikonDM : EikRunner
    {
        internal override int Run()
        {
            // Information.ExtractedFolder must already hold the extracted InstallWorkflow.xml
            // before Run is called.
            string installWorkflowFilePath = ObjectProvider.GetInstance<IPath>().Combine(Information.ExtractedFolder, "InstallWorkflow.xml");
            InstallWorkflow installWorkflow = InstallWorkflow.Get(installWorkflowFilePath);

            IInstallWorflowController installWflowController = ObjectProvider.GetInstance<IInstallWorflowController>();
            // All four handlers have empty bodies, so events raised during Install do no work in
            // this class.
            installWflowController.StartProcessing += this.Controller_StartProcessing;
            installWflowController.EndProcessing += this.Controller_EndProcessing;
            installWflowController.StartProcessingTask += this.Controller_StartProcessingTask;
            installWflowController.EndProcessingTask += this.Controller_EndProcessingTask;

            int iResult = installWflowController.Install(installWorkflow);

            // Only a result of exactly 0 counts as success. For example, 0 leads to code 10, and
            // any other value, such as 1 or -5, leads to -801.
            string strMessage = iResult == 0 ?
                    "Quit in order to rerun EikonDM.exe"
                    : ObjectProvider.GetInstance<IMessagesManager>().GetMessage("ERROR_WHILE_RERUN");
            int iRerunResult = iResult == 0 ?
                     10
                    : -801;
            // Callers must catch SmallEikonDmException and read its code. The int return type is
            // never used, because this throw is the only exit.
            throw new SmallEikonDmException(iRerunResult, strMessage);
        }

        private void Controller_EndProcessingTask(object sender, EndProcessingTaskEventArgs e)
        {
        }

        private void Controller_StartProcessingTask(object sender, StartProcessingTaskEventArgs e)
        {
        }

        private void Controller_EndProcessing(object sender, EndProcessingEventArgs e)
        {
        }

        private void Controller_StartProcessing(object sender, StartProcessingEventArgs e)
        {
            
        }
    }
}
