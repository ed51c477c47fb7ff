/*
 * Verifies the checksums of the prepared package files, but only when the run is both called by
 * check-update and silent. In any other mode the task returns Passed without checking. A checksum
 * failure throws PreprationFailedException with an ops-console status for corrupted prepared
 * files.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ValidateTobeInstalledPackagesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var blocLog = new BlocLog("ValidateTobeInstalledPackagesTask.Run"))
            {
                var config = ObjectProvider.GetInstance<IParameters>();
                // The comparison is an exact string match against "1", so values such as "true"
                // count as not set.
                var isCalledByCheckUpdate = config.GetValue("_calledByCheckUpdate") == "1";
                var isSilentMode = config.GetValue("_silentMode") == "1";

                if (isCalledByCheckUpdate && isSilentMode)
                {
                    var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    var productPath = packageInstallationInfo.Path;
                    var checkSumValidator = ObjectProvider.GetInstance<ICheckSumValidator>();
                    var checkSumCondtionChecker = ObjectProvider.GetInstance<ICheckSumConditionChecker>();

                    // The validator checks the files under the installation path and uses the
                    // condition checker to decide which checks apply.
                    if (!checkSumValidator.CheckPaths(productPath, checkSumCondtionChecker))
                    {
                        throw new PreprationFailedException("Invalid check sum.")
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (Prepared Files Corrupted)"
                        };
                    }
                }
                // ReSharper disable once RedundantJumpStatement
                return Passed;
            }
        }
    }
}
