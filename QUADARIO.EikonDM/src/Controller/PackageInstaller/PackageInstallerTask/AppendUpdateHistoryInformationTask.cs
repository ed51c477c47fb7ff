/*
 * Appends the installation info's pending update history entries to the update history XML file
 * and saves it. When the file cannot be loaded, a new document is built instead.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class AppendUpdateHistoryInformationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("AppendUpdateHistoryInformationTask.Run"))
            {
                // GetInstallationInfo returns the packageInstallInfo field when it is set,
                // otherwise the ObjectProvider instance.
                var installationInfo = GetInstallationInfo();

                // With no entries the file is neither read nor written.
                if (installationInfo.UpdateHistoryList.Count == 0)
                    return ReturnCodeCollection.NoError;

                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                UpdateHistoryXml updateHistoryXml = null;
                // The file path is queued with the cleanup manager only when a new document is
                // created here, not when an existing file is extended.
                if(!xmlSerializer.TryLoad(installationInfo.Path.UpdatesHistoryXmlFile, out updateHistoryXml))
                {
                    updateHistoryXml = new UpdateHistoryXml();
                    ObjectProvider.GetInstance<ICleanupManager>().AddTask(installationInfo.Path.UpdatesHistoryXmlFile, false);
                }

                // Entries are appended in list order after any nodes already in the loaded file.
                foreach (var updateNode in installationInfo.UpdateHistoryList)
                {
                    updateHistoryXml.AppendNode(updateNode);
                }

                // A failed save throws with the FailedInRunStep state and an ops-console step and
                // status. A successful save falls through to NoError.
                if (!xmlSerializer.Save(installationInfo.Path.UpdatesHistoryXmlFile, updateHistoryXml))
                    throw new InstallationException("Failed to update UpdateHistory.xml file.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    };

                return ReturnCodeCollection.NoError;
            }
        }
    }
}
