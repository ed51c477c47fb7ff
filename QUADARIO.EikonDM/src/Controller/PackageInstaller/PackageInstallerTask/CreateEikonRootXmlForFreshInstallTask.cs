/*
 * Writes a fresh EikonRoot XML document that records where the Eikon XML file and the Eikon
 * executable live, taking both locations from the shared package installation info path. The
 * target file is registered with the cleanup manager before it is written, and a failed save stops
 * the install with an InstallationException.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.PackageInstaller;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    /// This model class is used to create and save an EikonRoot.xml for a fresh installation.
    /// </summary>
    internal class CreateEikonRootXmlForFreshInstallTask : PackageInstallerTask
    {
        internal override int Run()
        {
            IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            EikonPath4X path = packageInstallationInfo.Path;
            var eikonRootXml = new EikonRootXml()
            {
                EikonXmlLocation = path.EikonXmlFile,
                EikonExeLocation = path.EikonExeFile
            };

            // add clean up task
            ICleanupManager cleanupManger = ObjectProvider.GetInstance<ICleanupManager>();
            // Registering before Save means the path is already known to the cleanup manager when
            // Save fails and the exception below is thrown.
            cleanupManger.AddTask(path.EikonRootXmlFile, false);

            // Save reports failure through its return value, not an exception; false becomes an
            // InstallationException carrying the upgrade state and console status fields.
            if (!serializer.Save(path.EikonRootXmlFile, eikonRootXml))
            {
                throw new InstallationException("Failed to update EikonRoot.xml file for Add-On msi.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (File Copy Failed)"
                };
            }

            return 0;
        }
    }
}
