namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    /// <summary>
    /// Error codes the file tasks throw, the same values the fresh install tasks use.
    /// </summary>
    internal enum EikonDMErrorCodeLegacy
    {
        CannotMoveFile = -113,
        ProductWorkflowNotContainsPackage = -330
    }
}
