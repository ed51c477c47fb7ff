/*
 * Defines the notification hooks and shared steps of the Uninstaller. Six EventArgs classes each
 * carry one read-only value set in the constructor, and each matching event has a protected
 * virtual On method that invokes its subscribers. Run removes the MSI, then the registry keys,
 * then the setup folder, and returns 0; the base RunForUpgrade does no work and returns -2.
 * Failures in the shared helpers surface as InstallationException tagged with an
 * UpgradeBlockedByState value.
 */
using System;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    class BeforeUninstallControlPanelEventArgs : EventArgs
    {
        public readonly ControlPanelInfo ControlPanelInfo;

        public BeforeUninstallControlPanelEventArgs(ControlPanelInfo controlPanelInfo)
        {
            ControlPanelInfo = controlPanelInfo;
        }
    }

    class BeforeUninstallShortcutsEventArgs : EventArgs
    {
        public readonly ShortcutInfo ShortcutInfo;

        public BeforeUninstallShortcutsEventArgs(ShortcutInfo shortcutInfo)
        {
            ShortcutInfo = shortcutInfo;
        }
    }

    class BeforeUninstallRegistryKeysEventArgs : EventArgs
    {
        public readonly EikonDMRegFile RegFile;

        public BeforeUninstallRegistryKeysEventArgs(EikonDMRegFile regFile)
        {
            RegFile = regFile;
        }
    }

    class BeforeUninstallMSIEventArgs : EventArgs
    {
        public readonly string PathToMSI;

        public BeforeUninstallMSIEventArgs(string pathToMSI)
        {
            PathToMSI = pathToMSI;
        }
    }

    class BeforeRemoveFolderEventArgs : EventArgs
    {
        public readonly string Path;

        public BeforeRemoveFolderEventArgs(string path)
        {
            Path = path;
        }
    }

    class BeforeRemoveFileEventArgs : EventArgs
    {
        public readonly string Path;

        public BeforeRemoveFileEventArgs(string path)
        {
            Path = path;
        }
    }

    partial class Uninstaller
    {
        internal event EventHandler<BeforeUninstallControlPanelEventArgs> BeforeUninstallControlPanel;
        internal event EventHandler<BeforeUninstallShortcutsEventArgs> BeforeUninstallShortcuts;
        internal event EventHandler<BeforeUninstallRegistryKeysEventArgs> BeforeUninstallRegistryKeys;
        internal event EventHandler<BeforeUninstallMSIEventArgs> BeforeUninstallMSI;
        internal event EventHandler<BeforeRemoveFolderEventArgs> BeforeRemoveFolder;
        internal event EventHandler<BeforeRemoveFileEventArgs> BeforeRemoveFile;

        /// <summary>
        /// Read for the exception messages in UninstallShortcutAndControlPanel, so it must be set
        /// before a failure there, or building the message itself throws NullReferenceException.
        /// </summary>
        public InstallComponent Component;

        /// <summary>
        /// The three steps run in this fixed order, and any exception from them propagates past the
        /// return, so 0 comes back only when all three complete.
        /// </summary>
        internal virtual int Run()
        {
            using (new BlocLog("Uninstaller.Run"))
            {
                UninstallMsi();
                UninstallRegistryKeys();
                RemoveSetupFolder();
                return 0;
            }
        }

        /// <summary>
        /// Does nothing beyond opening and closing the log scope unless overridden, so the base Run
        /// finishes without removing any folder.
        /// </summary>
        protected virtual void RemoveSetupFolder()
        {
            using (new BlocLog("Uninstaller.RemoveSetupFolder"))
            {
            }
        }

        /// <summary>
        /// -2 is the base result for an upgrade uninstall, distinct from the 0 that Run returns
        /// after its steps.
        /// </summary>
        internal virtual int RunForUpgrade()
        {
            using (new BlocLog("Uninstaller.RunForUpgrade"))
            {
                return -2;
            }
        }

        /// <summary>
        /// Checks existence through the IFile instance from ObjectProvider before constructing
        /// EikonDMRegFile, so a missing file becomes an InstallationException tagged
        /// FailedToInstallRegistryKey.
        /// </summary>
        protected EikonDMRegFile GetEikonDMRegFile(string regFilePath)
        {
            var file = ObjectProvider.GetInstance<IFile>();
            if (!file.Exists(regFilePath))
            {
                throw new InstallationException("A registration file does not exist : " + regFilePath)
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey
                };
            }
            return new EikonDMRegFile(regFilePath);
        }

        protected void UninstallShortcutAndControlPanel()
        {
            using (new BlocLog("Uninstaller.UninstallShortcutAndControlPanel"))
            {
                // Shortcuts are handled first; if that step fails, the exception is thrown before
                // UninstallControlPanel is ever called.
                bool result = UninstallShortcuts();
                if(!result)
                    throw new InstallationException("Failed to remove shortcuts for " + Component.StringId)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                    };

                // Reached only after shortcut removal succeeded, so a failure here is reported
                // with the shortcuts already handled.
                result = UninstallControlPanel();
                if (!result)
                    throw new InstallationException("Failed to remove product declaration for " + Component.StringId)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                    };
            }
        }

        protected virtual void OnBeforeUninstallMSI(BeforeUninstallMSIEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call cannot cause a NullReferenceException; the other On
            // methods follow the same pattern.
            var handler = BeforeUninstallMSI;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeUninstallRegistryKeys(BeforeUninstallRegistryKeysEventArgs e)
        {
            var handler = BeforeUninstallRegistryKeys;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeUninstallShortcuts(BeforeUninstallShortcutsEventArgs e)
        {
            var handler = BeforeUninstallShortcuts;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeUninstallControlPanel(BeforeUninstallControlPanelEventArgs e)
        {
            var handler = BeforeUninstallControlPanel;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeRemoveFolder(BeforeRemoveFolderEventArgs e)
        {
            var handler = BeforeRemoveFolder;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeRemoveFile(BeforeRemoveFileEventArgs e)
        {
            var handler = BeforeRemoveFile;
            if (handler != null) handler(this, e);
        }

        protected virtual bool IsTargetDeltaRegAvailable(string deltaRegistryFileName)
        {
            var process = ObjectProvider.GetInstance<IEikonDMProcess>();
            var targetFolder = GetTargetRegistrationFolder();
            // A null or empty folder returns false at once, without querying the process helper.
            if (string.IsNullOrEmpty(targetFolder))
                return false;

            return process.IsDeltaRegAvailable(targetFolder, deltaRegistryFileName);
        }
    }
}
