/*
 * Run does no work and always reports SUCCESS, so this step can never stop the install sequence.
 */
using System.Windows;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class CleanUpEikonDMFilesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            return (int)InstallTaskErrorCode.SUCCESS;
        }
    }
}
