/*
 * Fresh-install step that always writes a brand-new EikonRoot.xml without reading an existing one,
 * keeping the base Eikon.exe.xml update.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal class ManageRelatedXmlFilesForFreshInstallationTask : ManageRelatedXmlFilesTask
    {
        protected override void UpdateEikonRootXml()
        {
            using (new BlocLog("ManageRelatedXmlFilesForFreshInstallationTask.UpdateEikonRootXml"))
            {
                CreateNewEikonRootXml();
            }
        }
    }
}
