/*
 * Builds the package installation info from a package that is already extracted. The direct
 * workflow XML is located from a parameter, and the task checks that it exists and loads as a
 * "Product" package. It then writes one EikInformation entry, the target version and the Excel
 * target into the IPackageInstallationInfo instance that ObjectProvider returns. A missing file
 * and an invalid workflow raise different exceptions, both tagged with the same ops-console step.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class BuildPackageInstallationFromExtractFolderTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using(new BlocLog("BuildPackageInstallationFromExtractFolderTask.Run"))
            {
                var file = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IFile>();
                var directory = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IDirectory>();

                string directWorkflowXml = InstallWorkflow.GetPathFromParameter();
                // Results are written into this provider instance in place; no new info object is
                // built.
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                if (!file.Exists(directWorkflowXml))
                    throw new DirectWorkflowNotFoundException(string.Format("{0} does not exist.", directWorkflowXml))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)"
                    };
                var installWorkflow = InstallWorkflow.Get(directWorkflowXml);
                // The package type comparison is exact and case-sensitive, so any value other than
                // "Product", including null, is rejected. This case is tagged
                // DirectWorkflowIsMissing.
                if (installWorkflow == null || installWorkflow.PackageType != "Product")
                    throw new DirectWorkflowInvalidException(string.Format("{0} could not be loaded.", directWorkflowXml))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                        CollectDataBlockedByState = UpgradeBlockedByState.DirectWorkflowIsMissing
                    };

                IPath path = ObjectProvider.GetInstance<IPath>();

                // The extracted folder is the workflow file's parent folder. A workflow in folder
                // "pkg" gives the eik path "pkg\Eikon_Core.eik". That file's existence is not
                // checked here.
                var installationPath = directory.GetParentDirectory(directWorkflowXml);
                var eikFilename = path.Combine(new string[] { installationPath, "Eikon_Core.eik" });
                var eikInfoModel = new EikInformation()
                {
                    Filename = eikFilename,
                    ExtractedFolder = installationPath,
                    InstallWorkflow = installWorkflow
                };

                // Add appends, so running this task twice leaves two entries. TargetVersion and
                // ExcelTarget are simply overwritten.
                packageInstallationInfo.EikInfos.Add(eikInfoModel);
                packageInstallationInfo.TargetVersion = installWorkflow.PackageVersion;
                packageInstallationInfo.ExcelTarget = installWorkflow.ExcelTarget;

                return ReturnCodeCollection.NoError;
            }
        }
    }
}
