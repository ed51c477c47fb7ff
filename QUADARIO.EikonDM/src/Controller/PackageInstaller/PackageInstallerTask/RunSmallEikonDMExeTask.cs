namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    using System.Linq;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;

    /// <summary>
    ///     This class executes the logic to tun the small EDM.exe
    /// </summary>
    internal class RunSmallEikonDMExeTask : PackageInstallerTask
    {
        #region Public Methods

        /// <summary>
        ///     The method executes the logic for pacakges which contain one customized small EikonDM.exe.
        /// </summary>
        /// <returns>The return code of the installation operation.</returns>
        internal override int Run()
        {
            using (var bloc = new BlocLog("RunSmallEikonDMExeTask.Run"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                // The customized Core packages are selected by IsSmallEikonDM rather than by
                // position in the list.
                var eikInfosForSamllEikonDM =
                    packageInstallationInfo.EikInfos.Where(item => item.IsSmallEikonDM()).ToList();

                var logger = ObjectProvider.GetInstance<ILogger>();

                // Zero matches or more than one both skip this task and return success.
                if (eikInfosForSamllEikonDM.Count != 1)
                {
                    logger.Information("There is no customized Core package.");
                    return 0; // do nothing since there is no customized package.
                }

                var controller = ObjectProvider.GetInstance<IInstallWorflowController>();

                logger.Information("Run the customized Core package.");
                // The controller's return code is passed straight back as the task result.
                return controller.Install(eikInfosForSamllEikonDM[0].InstallWorkflow);
            }
        }
        #endregion
    }
}
