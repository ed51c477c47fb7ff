/*
 * Settles the _excelTarget parameter before a fresh install. When the parameter is absent, a value
 * is derived from GetOfficeBit(false) and written back to the parameters without further checks.
 * When it is present, the value is checked against the OS bitness and GetOfficeBit(true), and any
 * mismatch stops the installation with an InstallationException. ManageExcelTargetForUpgradeTask
 * falls back to this Run when it has no stored target.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget
{
    /// <summary>
    /// This task handles the _excelTarget parameter for the cases of fresh install.
    /// </summary>
    internal class ManageExcelTargetForFreshInstallTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageExcelTargetForFreshInstallTask.Run"))
            {
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var exceltarget = parameters.GetValue("_excelTarget");

                // logging object
                var logger = ObjectProvider.GetInstance<ILogger>();

                if (string.IsNullOrEmpty(exceltarget))
                {
                    string bit = ObjectProvider.GetInstance<ISystemTool>().GetOfficeBit(false);
                    // Any result other than "32" maps to x64; for example, "64" gives x64, and so
                    // would an empty result.
                    exceltarget = (bit == "32") ? "x86" : "x64";
                    // Writing the value back means later readers of _excelTarget, such as
                    // CreateDownloadInfo, see an explicit x86 or x64 instead of deriving a value
                    // again.
                    parameters.SetValue("_excelTarget", exceltarget, "ManageExcelTargetForFreshInstallTask");
                    logger.Information("_excelTarget (Auto): " + exceltarget);
                    return (int)RESULTCODE.EKN_Success;
                }

                var is64bit = ObjectProvider.GetInstance<IEnvironment>().Is64BitOperatingSystem;
                var officebit = ObjectProvider.GetInstance<ISystemTool>().GetOfficeBit(true);

                var errorDescription = string.Empty;
                // The comparison is exact and case-sensitive, so for example "X64" or " x64" is
                // rejected as invalid.
                if (exceltarget != "x64" && exceltarget != "x86")
                {
                    errorDescription = "Invalid value was passed to _excelTarget. Valid values are x86 and x64. The installation will stop.";
                }
                else if (exceltarget == "x86" && officebit == "64")
                {
                    // x86 is refused only when GetOfficeBit(true) reports 64; x86 on a 64-bit OS
                    // is accepted.
                    errorDescription = "_excelTarget=x86 is an invalid value in the context of detected Microsoft Office 64-bit. The installation will stop.";
                }
                else if (exceltarget == "x64")
                {
                    if (!is64bit) 
                    {
                        errorDescription = "_excelTarget=x64 is an invalid value in the context of detected Windows OS 32-bit. The installation will stop.";
                    }
                    else if (officebit == "32")
                    {
                        // This check is reached only on a 64-bit OS, so a 32-bit OS is always
                        // reported first even if the bitness is also 32.
                        errorDescription = "_excelTarget=x64 is an invalid value in the context of detected Microsoft Office 32-bit. The installation will stop.";
                    }
                }
 
                // Only the first rule that fails is reported, because the branches are exclusive
                // and each sets a single description.
                if (!string.IsNullOrEmpty(errorDescription))
                {
                    throw new InstallationException((int)RESULTCODE.EKN_ERRORPARAM, errorDescription);
                }

                return (int) RESULTCODE.EKN_Success;
            }
        }
    }
}
