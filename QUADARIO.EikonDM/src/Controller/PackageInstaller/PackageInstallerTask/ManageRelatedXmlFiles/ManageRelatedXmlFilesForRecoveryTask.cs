/*
 * Recovery step that writes two ready-made XML objects, supplied through the constructor, to the
 * EikonRoot.xml and Eikon.exe.xml paths from the installation info. Both base steps are
 * overridden, so nothing is loaded from the setup folder and no fields are recomputed; the objects
 * are saved exactly as given. A failed save throws InstallationException.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal class ManageRelatedXmlFilesForRecoveryTask : ManageRelatedXmlFilesTask
    {
        /// <summary>
        /// Stored unchanged at construction and written out later by the two overrides below.
        /// </summary>
        private readonly EikonRootXml _eikonRootXml;
        private readonly EikonExeXml _eikonExeXml;

        internal ManageRelatedXmlFilesForRecoveryTask(EikonRootXml eikonRootXml, EikonExeXml eikonExeXml)
        {
            _eikonRootXml = eikonRootXml;
            _eikonExeXml = eikonExeXml;
        }

        protected override void UpdateEikonRootXml()
        {
            IPackageInstallationInfo pkgInstallationInfo = GetInstallationInfo();
            IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();

            if (!serializer.Save(pkgInstallationInfo.Path.EikonRootXmlFile, _eikonRootXml))
            {
                throw new InstallationException("Failed to update EikonRoot.xml file.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (EikonRoot File Failed)"
                };
            }
        }

        /// <summary>
        /// Replaces the base version entirely, so BinFolder, the default component and the shim
        /// version are not touched during recovery. A failed save is tagged FailedInRunStep.
        /// </summary>
        protected override void UpdateEikonExeXml()
        {
            IPackageInstallationInfo pkgInstallationInfo = GetInstallationInfo();
            IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            if (!serializer.Save(pkgInstallationInfo.Path.EikonExeXmlFile, _eikonExeXml))
            {
                throw new InstallationException("Failed to update Eikon.exe.xml file.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (Eikon.exe.xml File Failed)"
                };
            }
        }
    }
}
