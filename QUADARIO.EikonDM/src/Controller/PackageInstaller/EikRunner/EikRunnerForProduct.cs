/*
 * Installs a product package in three steps. Run calls InstallMSI, then InstallRegistry, which is
 * timed under the "EKNINSTREG" key, then AddUpdateHistory, and returns 0 only if none of them
 * throws. InstallRegistry applies the product reg file, then the Office active-setup reg file,
 * then the eBoost keys through IEikonDMProcess; a nonzero reg install result throws
 * InstallationException. Subclasses change behaviour only by overriding hooks: ByMsi variants skip
 * the MSI, LessMsi variants install shortcuts and the control panel instead and return "0" from
 * GetUseMsi, and PU variants return false from IsPerMachine and IsOfficeRegistryForAllUsers.
 */
using System;
using System.Globalization;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForProduct : EikRunner
    {
        /// <summary>
        /// If InstallRegistry throws, StopCollectTimeForProcess is not reached and the exception
        /// leaves Run. The update history is added only after every registry step has succeeded.
        /// </summary>
        internal override int Run()
        {
            using (BlocLog blocLog = new BlocLog("EikRunnerForProduct.Run"))
            {
                // install msi
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                logger.Information("Installing " + Information.InstallWorkflow.PackageName);
                this.InstallMSI();

                ICollectOpsConsoleDataInstallInfo collectInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectInfo.StartCollectTimeForProcess("EKNINSTREG");
                this.InstallRegistry();
                collectInfo.StopCollectTimeForProcess("EKNINSTREG");
                this.AddUpdateHistory();
                logger.Information("{0} has been installed.", Information.InstallWorkflow.PackageName);

            }
            return 0;
        }

        protected override string GetMsiFolder()
        {
            using (new BlocLog("EikRunnerForProduct.GetMsiFolder"))
            {
                IPath iPath = ObjectProvider.GetInstance<IPath>();
                IPackageInstallationInfo information = this.GetInstallationInfo();
                string msiFolder = iPath.Combine(information.Path.SetupFolder, "MSI");
                ObjectProvider.GetInstance<ILogger>().Information("The MSI path is " + msiFolder);
                return msiFolder;
            }
        }

        protected virtual void InstallRegistry()
        {
            using (new BlocLog("EikRunnerForProduct.InstallRegistry"))
            {
                // install product reg
                this.InstallProductRegistry();
                // install office reg
                this.InstallOfficeRegistry();
                // install eboost registry keys
                ObjectProvider.GetInstance<IEikonDMProcess>().InstallEBoostRegistry(this.IsPerMachine());
            }
        }

        /// <summary>
        /// This value is passed to InstallEBoostRegistry. The PU variants return false;
        /// EikRunnerForProductLessMsiLessPrivileges inherits true.
        /// </summary>
        protected override bool IsPerMachine()
        {
            return true;
        }

        protected virtual void AddUpdateHistory()
        {
            using (new BlocLog("EikRunnerForProduct.AddUpdateHistory"))
            {
                // When no files are copied, no history entry is added and the method returns right
                // away.
                if (!Information.IsCopyFilesRequired)
                    return;
                IPackageInstallationInfo packageInfo = this.GetInstallationInfo();

                DateTime now = DateTime.Now;
                string version = Information.InstallWorkflow.PackageVersion;
                string strBatchNumber = new Version(version).Build.ToString(CultureInfo.InvariantCulture);

                // ActionDate uses the current culture's short date and short time formats, while
                // Build is formatted with the invariant culture.
                UpdateNode newNode = new UpdateNode
                {
                    Action = "Install",
                    Type = "Full Package",
                    Name = Information.InstallWorkflow.PackageName,
                    Version = version,
                    Build = strBatchNumber,
                    ActionDate = string.Format("{0:d} {1:t}", now, now),
                    InstallMethod = packageInfo.InstallMethod,
                };

                // The node is appended to the package info's own UpdateHistoryList, so later
                // readers of that list see this install.
                packageInfo.UpdateHistoryList.Add(newNode);
                ObjectProvider.GetInstance<ILogger>().Information(
                    "Added the update history for {0} v.{1}", Information.InstallWorkflow.PackageName, version);
            }
        }

        protected virtual void InstallOfficeRegistry()
        {
            using (new BlocLog("EikRunnerForFreshProduct.InstallOfficeRegistry"))
            {
                IPackageInstallationInfo packageInfo = this.GetInstallationInfo();
                IPath iPath = ObjectProvider.GetInstance<IPath>();
                string officeRegistryFilePath = packageInfo.Path.EikonCommonOfficeActiveSetupFile;
                // The configured active-setup path is split into directory and file name.
                // GetActiveSetupFilePath then decides the path that is actually applied.
                string regFilePath = this.GetActiveSetupFilePath(iPath.GetDirectoryName(officeRegistryFilePath), iPath.GetFileName(officeRegistryFilePath));
                EikonDMRegFile regFile = this.GetEikonDMRegFile(regFilePath);
                // The base class returns true here. EikRunnerForProductLessMsiLessPrivileges and
                // the PU variants return false, so the Office file is applied per user.
                regFile.ForAllUsers = this.IsOfficeRegistryForAllUsers();
                regFile.Is64View = (Information.InstallWorkflow.ExcelTarget == "x64");

                ObjectProvider.GetInstance<ICleanupManager>().AddTask(regFile);
                
                int iResult = regFile.Install(null);

                if (iResult != 0)
                {
                    throw new InstallationException("Failed to apply product registration file: " + regFile.RegFilePath)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Registration Failed)",
                    };
                }
            }
        }

        /// <summary>
        /// Override hook that decides ForAllUsers for the Office reg file only. It does not affect
        /// the product reg file, which is always applied per user.
        /// </summary>
        protected virtual bool IsOfficeRegistryForAllUsers()
        {
            return true;
        }

        protected virtual void InstallProductRegistry()
        {
            using (new BlocLog("EikRunnerForFreshProduct.InstallProductRegistry"))
            {
                IPackageInstallationInfo packageInfo = this.GetInstallationInfo();
                IPath iPath = ObjectProvider.GetInstance<IPath>();

                string regFileName = packageInfo.Path.EikonRegistrationFile;

                // The product file is always applied with ForAllUsers false and the 32-bit view,
                // whatever the Excel target. It is queued for cleanup before Install, the same as
                // the Office file.
                string regFilePath = this.GetRegistrationFilePath(iPath.GetDirectoryName(regFileName), iPath.GetFileName(regFileName));
                EikonDMRegFile regFile = this.GetEikonDMRegFile(regFilePath);
                regFile.ForAllUsers = false;
                regFile.Is64View = false;

                ObjectProvider.GetInstance<ICleanupManager>().AddTask(regFile);

                int iResult = regFile.Install(null);

                if (iResult != 0)
                {
                    throw new InstallationException("Failed to apply product registration file: " + regFile.RegFilePath)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Registration Failed)",
                    };
                }
            }
        }

        /// <summary>
        /// The base class returns "1". EikRunnerForProductLessMsi and EikRunnerForProductPULessMsi
        /// return "0".
        /// </summary>
        protected virtual string GetUseMsi()
        {
            return "1";
        }

        protected override bool InstallShortcuts()
        {
            IPackageInstallationInfo information = this.GetInstallationInfo();
            return ObjectProvider.GetInstance<IShortcutManagerEx>().InstallCoreShortcuts(information.Path.InstallFolder, information.Path.SetupFolder);
        }

        /// <summary>
        /// Core properties are installed for the machine only when the package info's InstallType
        /// is exactly "MACHINE"; any other value passes false.
        /// </summary>
        protected override bool InstallControlPanel()
        {
            IPackageInstallationInfo information = this.GetInstallationInfo();
            return ObjectProvider.GetInstance<IControlPanelManagerEx>().InstallCoreProperties(information.Path.InstallFolder, information.Path.SetupFolder, information.InstallType == "MACHINE");
        }
    }

    /// <summary>
    /// The MSI step only logs. Registry and update history steps in Run still execute.
    /// </summary>
    internal class EikRunnerForProductByMsi : EikRunnerForProduct
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForProductByMsi.InstallMSI"))
            {
                // Not needed as have been run!
                ObjectProvider.GetInstance<ILogger>().Information("Skipped run msi.");
            }
        }
    }

    internal class EikRunnerForProductLessMsi : EikRunnerForProduct
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForProductLessMsi.InstallMSI"))
            {
                // No need to install MSI but install shortcut and control
                this.InstallShortcutAndControlPanel();
            }
        }

        protected override string GetUseMsi()
        {
            return "0";
        }
    }

    /// <summary>
    /// Skips the product reg file entirely and applies the Office file per user. eBoost keys still
    /// use the inherited IsPerMachine value of true.
    /// </summary>
    internal class EikRunnerForProductLessMsiLessPrivileges : EikRunnerForProductLessMsi
    {
        protected override void InstallProductRegistry()
        {
            // Do nothing for install product reg.
        }

        protected override bool IsOfficeRegistryForAllUsers()
        {
            return false;
        }
    }

    /// <summary>
    /// Per-user product install: the Office reg file is applied per user and false is passed to
    /// InstallEBoostRegistry.
    /// </summary>
    internal class EikRunnerForProductPU : EikRunnerForProduct
    {
        protected override bool IsOfficeRegistryForAllUsers()
        {
            return false;
        }

        protected override bool IsPerMachine()
        {
            return false;
        }
    }

    internal class EikRunnerForProductPUByMsi : EikRunnerForProductPU
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForProductPUByMsi.InstallMSI"))
            {
                // Not needed as have been run!
                ObjectProvider.GetInstance<ILogger>().Information("Skipped run msi.");
            }
        }
    }

    /// <summary>
    /// Per-user install without an MSI: shortcuts and the control panel replace the MSI step, and
    /// GetUseMsi reports "0".
    /// </summary>
    internal class EikRunnerForProductPULessMsi : EikRunnerForProductPU
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForProductPULessMsi.InstallMSI"))
            {
                // No need to install MSI but install shortcut and control
                this.InstallShortcutAndControlPanel();
            }
        }

        protected override string GetUseMsi()
        {
            return "0";
        }
    }


}
