/*
 * Base class for installer steps. The constructor logs the concrete type's name, Run returns
 * NoError by default, and GetInstallationInfo prefers the packageInstallInfo field over the
 * ObjectProvider instance.
 */
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class PackageInstallerTask
    {
        /// <summary>
        /// When left null, GetInstallationInfo falls back to the provider instance.
        /// </summary>
        public IPackageInstallationInfo packageInstallInfo;

        protected const int Passed = ReturnCodeCollection.NoError;

        public PackageInstallerTask()
        {
            ObjectProvider.GetInstance<ILogger>().Information(GetType().Name);
        }

        internal virtual int Run()
        {
            return ReturnCodeCollection.NoError;
        }

        protected virtual IPackageInstallationInfo GetInstallationInfo()
        {
            return packageInstallInfo == null ? ObjectProvider.GetInstance<IPackageInstallationInfo>() : packageInstallInfo;
        }
    }
}
