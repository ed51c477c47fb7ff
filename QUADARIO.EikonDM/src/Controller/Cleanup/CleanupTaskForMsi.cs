using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.Msi;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal class CleanupTaskForMsi : ICleanupTask
    {
        private readonly string _path;

        internal CleanupTaskForMsi(string pathToMsi)
        {
            _path = pathToMsi;
        }

        public void Run()
        {
            IMsiTool msi = ObjectProvider.GetInstance<IMsiTool>();
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            // The package is disposed on every exit, including the early returns.
            using (IMsiPackage package = msi.GetMsiPackage(_path, parameters.GetLogsPath()))
            {
                if (!package.IsInstalled())
                {
                    return;
                }

                // During recovery a package whose FriendlyVersionName starts with "Desktop" is
                // kept; every other installed package is uninstalled.
                if (IsForRecovery)
                {
                    string friendlyVersionName;
                    package.GetProperty("FriendlyVersionName", out friendlyVersionName);
                    // The check is case-sensitive and depends on GetProperty having filled
                    // friendlyVersionName.
                    if (friendlyVersionName.StartsWith("Desktop"))
                    {
                        // don't uninstall Eikon Desktop when doing recovery.
                        // In case that the installation crashes at the beginning, e.g. right after showing the license page, 
                        // Eikon Desktop is not installed at all, it does not make sense to uninstall it and install it again.
                        return;
                    }
                }

                package.Uninstall("CALLEDBYDM=1");
            }
        }

        public bool IsForRecovery { get; set; }
    }
}
