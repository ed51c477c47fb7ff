/*
 * Uninstalls the single add-on stored as TargetUninstallAddon in the package installation info,
 * which ValidateAddonUninstallationConditionTask sets. The uninstaller type comes from
 * GetUninstaller, based on the add-on's StringId prefix and on whether the running product uses
 * MSI. Before running it, the task publishes the add-on name and version to the UI and hooks the
 * uninstaller's before-step events so that they show progress text. Any failure, including a
 * missing target, ends as a RecoveryNeededWhenFailedToUninstallException with the remove-add-ons
 * state.
 */
using System;
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Data.Component;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    /// Uninstall target addon.
    /// </summary>
    internal class UninstallTargetAddonTask : PackageInstallerTask
    {
        /// <summary>
        /// Set after the first registry-removal progress text so later registry events on this task
        /// instance do not repeat it; nothing in this class clears it.
        /// </summary>
        private bool _isRemovingRegistrationAlreadyLogged;
        /// <summary>
        /// Same once-only guard, for the file-removal progress text.
        /// </summary>
        private bool _isRemovingFileAlreadyLogged;

        internal override int Run()
        {
            using (new BlocLog("UninstallTargetAddonTask.Run"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                InstallComponent component = info.TargetUninstallAddon;

                if (component == null)
                {
                    throw new RecoveryNeededWhenFailedToUninstallException("No input target addon string id.")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Remove Add-ons Failed)",
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns
                    };
                }

                // The try covers the uninstaller choice, the UI setup and the run itself; any
                // exception from them is replaced by the recovery exception below, so its own type
                // and message are not passed on.
                try
                {
                    IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
                    IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                    // The MSI flag comes from the currently installed product, not from the
                    // package being installed.
                    bool isRunningProductMsi = productManager.GetUseMsiFromCurrentProduct();

                    Uninstaller.Uninstaller uninstaller = GetUninstaller(component, isRunningProductMsi);

                    ui.SetData("ADDON_PRODUCTNAME", component.Name);
                    ui.SetData("ADDON_PRODUCTVERSION", component.Version);

                    // Handlers are attached before Run so the uninstaller can raise them during
                    // its steps.
                    uninstaller.BeforeUninstallControlPanel += OnBeforeUninstallControlPanel;
                    uninstaller.BeforeUninstallMSI += OnBeforeUninstallMSI;
                    uninstaller.BeforeUninstallRegistryKeys += OnBeforeUninstallRegistryKeys;
                    uninstaller.BeforeUninstallShortcuts += OnBeforeUninstallShortcuts;
                    uninstaller.BeforeRemoveFolder += OnBeforeRemoveFolder;
                    uninstaller.BeforeRemoveFile += OnBeforeRemoveFile;

                    uninstaller.Run();
                }
                catch (Exception)
                {
                    throw new RecoveryNeededWhenFailedToUninstallException("Failed to uninstall Addon.")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Remove Add-ons Failed)",
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns
                    };
                }

                return 0;
            }
        }

        /// <summary>
        /// Subscribed but empty, so shortcut removal shows no progress text of its own.
        /// </summary>
        private void OnBeforeUninstallShortcuts(object sender, BeforeUninstallShortcutsEventArgs e)
        {
        }

        /// <summary>
        /// If the uninstaller raises this repeatedly, only the first call sets the progress text.
        /// </summary>
        private void OnBeforeRemoveFile(object sender, BeforeRemoveFileEventArgs e)
        {
            if (_isRemovingFileAlreadyLogged)
            {
                return;
            }

            IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
            IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            ui.SetProgressText(messageManager.GetMessage("REMOVING_FILES_MSG"));

            // show the progress text only once every uninstall
            _isRemovingFileAlreadyLogged = true;
        }

        private void OnBeforeRemoveFolder(object sender, BeforeRemoveFolderEventArgs e)
        {
        }

        private void OnBeforeUninstallRegistryKeys(object sender, BeforeUninstallRegistryKeysEventArgs e)
        {
            if (_isRemovingRegistrationAlreadyLogged)
            {
                return;
            }

            IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
            IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            ui.SetProgressText(messageManager.GetMessage("REMOVING_REGISTRATION_MSG"));

            // show the progress text only once every uninstall
            _isRemovingRegistrationAlreadyLogged = true;
        }

        /// <summary>
        /// Unlike the file and registry handlers, this handler and the control panel one set the
        /// text on every call, and both use the same message.
        /// </summary>
        private void OnBeforeUninstallMSI(object sender, BeforeUninstallMSIEventArgs e)
        {
            IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
            IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            ui.SetProgressText(messageManager.GetMessage("REMOVING_ADDON_DECLARATION_MSG"));
        }

        private void OnBeforeUninstallControlPanel(object sender, BeforeUninstallControlPanelEventArgs e)
        {
            IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
            IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            ui.SetProgressText(messageManager.GetMessage("REMOVING_ADDON_DECLARATION_MSG"));
        }

        /// <summary>
        /// Case-sensitive prefix test in the order DFO, INSL, then all others; in each branch a
        /// non-MSI running product selects the LessMsi variant, e.g. "INSL..." with isCurrentUseMsi
        /// false gives UninstallerForINSLAddOnLessMsi.
        /// </summary>
        internal virtual Uninstaller.Uninstaller GetUninstaller(InstallComponent component, bool isCurrentUseMsi)
        {
            if (component.StringId.StartsWith("DFO"))
            {
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForDFOAddOnLessMsi() { Component = component };
                }
                return new UninstallerForDFOAddOn() { Component = component };
            }
            else if (component.StringId.StartsWith("INSL"))
            {
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForINSLAddOnLessMsi() { Component = component };
                }
                return new UninstallerForINSLAddOn() { Component = component };
            }
            else
            {
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForAddOnLessMsi() { Component = component };
                }
                return new UninstallerForAddOn() { Component = component };
            }
        }
    }
}
