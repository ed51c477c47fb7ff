/*
 * Rewrites the start link in the installed Eikon.xml after installation: the file is loaded from
 * the installation paths, its StartLink is replaced with the value from the shortcut tool, and it
 * is saved back. Run returns 0 on success; a failed load or save surfaces as an
 * InstallationException marked FailedToUpdateEikonRootXml rather than as a return code.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Shortcut;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal class ManageRelatedXmlFilesAfterInstallationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageRelatedXmlFilesAfterInstallationTask.Run"))
            {
                UpdateStartLinkForEikonXml();
                return 0;
            }
        }

        private void UpdateStartLinkForEikonXml()
        {
            using (new BlocLog("ManageRelatedXmlFilesAfterInstallationTask.UpdateStartLinkForEikonXml"))
            {
                IPackageInstallationInfo installationInfo = GetInstallationInfo();
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();

                EikonXml eikonXml;
                // No new Eikon.xml is built when loading fails; the task stops here with the same
                // exception used for a failed save.
                if (!xmlSerializer.TryLoad(installationInfo.Path.EikonXmlFile, out eikonXml))
                {
                    throw new InstallationException("Failed to update Eikon.xml file.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                // StartLink is the only field changed before saving.
                eikonXml.StartLink = ObjectProvider.GetInstance<IShortcutTool>().GetStartLink();

                if (!xmlSerializer.Save(installationInfo.Path.EikonXmlFile, eikonXml))
                {
                    throw new InstallationException("Failed to update Eikon.xml file.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }
    }
}
