/*
 * Performs the same root-file copy, but ignores any failed copy.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles
{
    internal class CopyRootFilesTaskNoThrow : CopyRootFilesTask
    {
        protected override void ThrowException()
        {
        }
    }
}
