/*
 * Deletes what a finished install leaves behind: per-user VirtualStore copies, empty per-user data
 * folders, the staging folder, pending XML files, temp folders, unused folders and the setup
 * folder. Run calls the protected removal helpers in a fixed order and returns 0. Each helper
 * fetches its own services from ObjectProvider, so the helpers share no state and subclasses can
 * run any subset of them. RemoveEikon3X is not part of this sequence; the upgrade subclasses call
 * it after the base run.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup
{
    internal class CleanUpAfterSuccessToInstallTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.Run"))
            {
                // The helpers return nothing, so a failure can only surface as an exception from a
                // service; if none is thrown, Run returns 0.
                RemoveVirtualStore();
                RemovePerUserEikonDataFolder();
                RemoveToInstallFolder();
                RemovePendingElements();
                RemoveTempFolder();

                // One process instance serves both calls, with the setup folder removed between
                // RemoveUnusedFolders and CleanupDeltaRegFiles.
                IEikonDMProcess process = ObjectProvider.GetInstance<IEikonDMProcess>();
                process.RemoveUnusedFolders();

                RemoveEikonSetup();
                process.CleanupDeltaRegFiles();

                return 0;
            }
        }

        protected void RemoveTempFolder()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemoveTempFolder"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X path = info.Path;

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                // Only directories directly under the data root whose names match EikonDM_* are
                // removed. For example, EikonDM_1234 at the top level goes, but the same name one
                // level deeper stays.
                directory.DeleteDirectoriesByPattern(path.EikonDataRootFolder, "EikonDM_*", SearchOption.TopDirectoryOnly);
            }
        }

        protected void RemovePendingElements()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemovePendingElements"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X path = info.Path;

                IPath ipath = ObjectProvider.GetInstance<IPath>();
                IFile file = ObjectProvider.GetInstance<IFile>();
                // Each of the four files is deleted on its own. Two paths come straight from
                // EikonPath4X, and two are built by joining the data root or the install root with
                // a fixed file name.
                file.Delete(path.PendingUpdatesXmlFile);
                file.Delete(path.PendingInstallWorkflowXmlFile);
                file.Delete(ipath.Combine(path.EikonDataRootFolder, "ToBeRemoved.xml"));
                file.Delete(ipath.Combine(path.InstallRootFolder, "OverrideEikon.exe.xml"));
            }
        }

        protected void RemoveToInstallFolder()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemoveToInstallFolder"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                String ToInstallFolder = info.Path.ToInstallFolder;

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                // The true argument makes the delete recursive, so the staging folder goes with
                // all of its contents.
                directory.Delete(ToInstallFolder, true);
            }
        }

        protected void RemovePerUserEikonDataFolder()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemovePerUserEikonDataFolder"))
            {
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                IPath ipath = ObjectProvider.GetInstance<IPath>();
                // Expanding %LOCALAPPDATA% makes every path below belong to the current user's
                // profile.
                String localAppDataFolder = parameters.ExpandValue("%LOCALAPPDATA%");
                // The folders are removed from the bottom up so that each parent can be empty once
                // its child is gone: Logs first, then the data folder, then the top folder. A
                // level that still holds anything stays, and so do its parents.
                directory.DeleteIfEmpty(ipath.Combine(localAppDataFolder, "Minerex Calleria", "Eikon Data", "Logs"));
                directory.DeleteIfEmpty(ipath.Combine(localAppDataFolder, "Minerex Calleria", "Eikon Data"));
                directory.DeleteIfEmpty(ipath.Combine(localAppDataFolder, "Minerex Calleria"));
            }
        }

        protected void RemoveVirtualStore()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemovePerUserEikonDataFolder"))
            {
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                IPath ipath = ObjectProvider.GetInstance<IPath>();
                String localAppDataFolder = parameters.ExpandValue("%LOCALAPPDATA%");
                // These three locations mirror ProgramData, Program Files (x86) and Program Files
                // under the per-user VirtualStore, where Windows file virtualization redirects
                // writes.
                String virtualstore1 = ipath.Combine(localAppDataFolder, "VirtualStore", "ProgramData", "Minerex Calleria");
                String virtualstore2 = ipath.Combine(localAppDataFolder, "VirtualStore", "Program Files (x86)", "Minerex Calleria");
                String virtualstore3 = ipath.Combine(localAppDataFolder, "VirtualStore", "Program Files", "Minerex Calleria");
                directory.Delete(virtualstore1, true);
                directory.Delete(virtualstore2, true);
                directory.Delete(virtualstore3, true);
            }
        }

        protected void RemoveEikonSetup()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemoveEikonSetup"))
            {
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                String EikonSetupFolder = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.EikonSetupFolder;

                // The delete is recursive, so the whole setup folder tree is removed.
                directory.Delete(EikonSetupFolder, true);
            }
        }

        protected void RemoveEikon3X()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTask.RemoveEikon3X"))
            {
                // The 3X removal is handed off to ICleanupManager. Only the upgrade subclasses
                // call this method.
                ObjectProvider.GetInstance<ICleanupManager>().DoCleanUpFor3X();
            }
        }
    }
}
