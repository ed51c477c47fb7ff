/*
 * Rewrites EikonRoot.xml after an upgrade so it points at the target version, then records in the
 * installation info which old version is to be removed and which versions go into the update
 * history. UpdateEikonRootXml reads the current, installed and backup versions from the existing
 * file. It uses GetKeepBackup to choose between keeping one backup version or only the target,
 * saves, and then checks the new installed list against the old backup. The virtual GetKeepBackup,
 * GetKeepBackupStr and GetRollbackNodeValue let derived tasks, such as the rollback variant,
 * change those choices without touching the main flow.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal class ManageRelatedXmlFilesForUpgradeTask : ManageRelatedXmlFilesTask
    {
        protected override void UpdateEikonRootXml()
        {
            using (new BlocLog("ManageRelatedXmlFilesForUpgradeTask.UpdateEikonRootXml"))
            {
                var file = ObjectProvider.GetInstance<IFile>();
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                IPackageInstallationInfo installationInfo = GetInstallationInfo();
                var path = installationInfo.Path;
                string eikonRootXmlFile = path.EikonRootXmlFile;
                // A missing file and an unparsable one are handled the same way, by building a
                // fresh EikonRoot.xml instead of updating it.
                if (!file.Exists(eikonRootXmlFile))
                {
                    CreateNewEikonRootXml();
                }
                else
                {
                    EikonRootXml eikonRootXml;
                    if (!xmlSerializer.TryLoad(eikonRootXmlFile, out eikonRootXml))
                    {
                        CreateNewEikonRootXml();
                    }
                    else
                    {
                        // These values are captured before any field is overwritten, because
                        // CurrentVersion, InstalledVersions and Folders are both read here and
                        // replaced below.
                        var currentVersionInEikonRootXml = eikonRootXml.CurrentVersion;
                        string keepBackupStr = GetKeepBackupStr();
                        bool keepBackup = GetKeepBackup();
                        // Taken from the old list: "4.0.30000,4.0.29000" yields "4.0.29000", which
                        // later decides ToBeRemovedVersion and a history entry.
                        string backupVersion = GetBackupVersion(eikonRootXml.InstalledVersions);

                        eikonRootXml.EikonXmlLocation = path.EikonXmlFile;
                        eikonRootXml.PreparedVersion = null;
                        eikonRootXml.KeepBackup = keepBackupStr;
                        eikonRootXml.CurrentVersion = installationInfo.TargetVersion;
                        // With a backup kept, the higher of the old and new versions wins, so
                        // going from 4.0.31000 back to 4.0.30000 leaves HighestVersion at
                        // 4.0.31000. Without a backup, only the target is recorded.
                        eikonRootXml.HighestVersion = keepBackup ? GetHighestVersion(currentVersionInEikonRootXml, installationInfo.TargetVersion) : installationInfo.TargetVersion;
                        // Keeping a backup gives a two-entry list with the target first: target
                        // 4.0.31000 over current 4.0.30000 gives "4.0.31000,4.0.30000", the shape
                        // GetBackupVersion expects on the next run.
                        eikonRootXml.InstalledVersions = keepBackup ? installationInfo.TargetVersion + "," + currentVersionInEikonRootXml : installationInfo.TargetVersion;
                        // Without a backup, the folder list collapses to one node for the new
                        // install folder. With a backup, the current version's folders are kept
                        // and the new one is appended.
                        eikonRootXml.Folders = keepBackup ? GetEikonRootFolderNode(eikonRootXml.Folders, currentVersionInEikonRootXml) : new[] { new EikonRootFolderNode { Name = path.InstallName, Version = installationInfo.TargetVersion } };
                        eikonRootXml.Rollback = GetRollbackNodeValue();

                        if (!xmlSerializer.Save(path.EikonRootXmlFile, eikonRootXml))
                        {
                            throw new InstallationException("Failed to update EikonRoot.xml file.")
                            {
                                CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                                OpsConsoleStep = "EKNUPGSWST",
                                OpsConsoleStatus = "Error (EikonRoot File Failed)"
                            };
                        }

                        // Example: the old list "4.0.30000,4.0.29000" with a backup kept becomes
                        // "4.0.31000,4.0.30000"; 4.0.29000 is no longer listed, so it is flagged
                        // for removal. The match ignores case but does not trim entries.
                        string[] installedImageList = eikonRootXml.InstalledVersions.Split(',');
                        if (!string.IsNullOrEmpty(backupVersion)
                            && installedImageList.Any(v => v.Equals(backupVersion, StringComparison.CurrentCultureIgnoreCase)) == false)
                        {
                            installationInfo.ToBeRemovedVersion = backupVersion;
                        }

                        // The backup version gets an Uninstall history entry only when its
                        // Major.Minor.Build no longer starts any entry of the new list. An empty
                        // backup version is ignored.
                        AppendUpdateHistoryInformation(backupVersion, eikonRootXml.InstalledVersions);

                        // When the installation doesn't set all installation parameters into installation info object or correct,
                        // the version node's attribute name can't be got correct and are not the desired version.
                        // Append older version node's attribute name will cause a confusion. So add a condition to test whether the previous version is as expected version or not.
                        if (!string.IsNullOrEmpty(currentVersionInEikonRootXml))
                        {
                            try
                            {
                                // Compares on Major.Minor.Build only: 4.0.30000.12 becomes
                                // "4.0.30000", which is then searched for inside the backup
                                // version string. A version with fewer than three parts has Build
                                // -1, so the second constructor throws, and the catch skips the
                                // entry.
                                var currentVersion = new Version(currentVersionInEikonRootXml);
                                var currentWithoutRevision = new Version(currentVersion.Major, currentVersion.Minor, currentVersion.Build).ToString();
                                if (string.IsNullOrEmpty(backupVersion) || !backupVersion.Contains(currentWithoutRevision))
                                {
                                    // When no backup is kept, the new list holds only the target,
                                    // so the replaced version gets its Uninstall entry here unless
                                    // it shares Major.Minor.Build with the target.
                                    AppendUpdateHistoryInformation(currentVersionInEikonRootXml, eikonRootXml.InstalledVersions);
                                }
                            }
                            catch (Exception)
                            {
                                // Nothing needs to do.
                            }
                        }
                    }
                }
            }
        }

        protected virtual string GetRollbackNodeValue()
        {
            using (new BlocLog("ManageRelatedXmlFilesForUpgradeTask.GetRollbackNodeValue"))
            {
                return null;
            }
        }

        /// <summary>
        /// Drives every keep-backup branch in UpdateEikonRootXml from the "_keepBackup" parameter
        /// after ToBoolean. The rollback subclass narrows it further.
        /// </summary>
        protected virtual bool GetKeepBackup()
        {
            using (new BlocLog("ManageRelatedXmlFilesForUpgradeTask.GetKeepBackup"))
            {
                return ObjectProvider.GetInstance<IParameters>()
                                     .GetValue("_keepBackup").ToBoolean();
            }
        }

        /// <summary>
        /// The raw "_keepBackup" text, written unchanged as the KeepBackup value.
        /// </summary>
        protected virtual string GetKeepBackupStr()
        {
            using (new BlocLog("ManageRelatedXmlFilesForUpgradeTask.GetKeepBackupStr"))
            {
                return ObjectProvider.GetInstance<IParameters>()
                                     .GetValue("_keepBackup");
            }
        }

        /// <summary>
        /// Returns the trimmed second entry only when the list has exactly two entries: "a,b" gives
        /// "b", while null, "", "a" or "a,b,c" give an empty string.
        /// </summary>
        protected string GetBackupVersion(string installedVersions)
        {
            string backupVersion = string.Empty;

            if (string.IsNullOrEmpty(installedVersions))
            {
                return backupVersion;
            }

            string[] installedImageList = installedVersions.Split(',');
            if ( installedImageList.Count() == 2 )
            {
                backupVersion = installedImageList[1].Trim();
            }
            return backupVersion;
        }

        #region private methods
        /// <summary>
        /// Falls back to the target when either string fails to parse, including a null current
        /// version. Otherwise the greater version wins, and a tie returns the target string.
        /// </summary>
        private string GetHighestVersion(string currentVersion, string targetVersion)
        {
            try
            {
                var current = new Version(currentVersion);
                var target = new Version(targetVersion);
                return target >= current ? targetVersion : currentVersion;
            }
            catch (Exception)
            {
                return targetVersion;
            }
        }

        /// <summary>
        /// Keeps only the nodes whose Version equals currentVersion exactly, then appends a node
        /// for the new install folder. Example: {X,4.0.29000} and {Y,4.0.30000} with current
        /// 4.0.30000 give [Y, new]. With no nodes, a node named and versioned after the current
        /// version is created. Any exception becomes the same InstallationException used for a
        /// failed save.
        /// </summary>
        private EikonRootFolderNode[] GetEikonRootFolderNode(IEnumerable<EikonRootFolderNode> eikonRootFolderNodes, string currentVersion)
        {
            try
            {
                IPackageInstallationInfo installationInfo = GetInstallationInfo();
                var path = installationInfo.Path;
                var nodesToBeSaved = new List<EikonRootFolderNode>();
                if (eikonRootFolderNodes != null)
                {
                    nodesToBeSaved = eikonRootFolderNodes.Where(node => node.Version == currentVersion).ToList();
                }
                else
                {
                    var prodcutNode = new EikonRootFolderNode { Name = currentVersion, Version = currentVersion };
                    nodesToBeSaved.Add(prodcutNode);
                }
                var newNode = new EikonRootFolderNode { Name = path.InstallName, Version = installationInfo.TargetVersion };
                nodesToBeSaved.Add(newNode);
                return nodesToBeSaved.ToArray();
            }
            catch (Exception)
            {
                throw new InstallationException("Failed to update EikonRoot.xml file.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (EikonRoot File Failed)"
                };
            }
        }

        /// <summary>
        /// Adds one Uninstall entry to the shared UpdateHistoryList for a version that is no longer
        /// installed. The entry is skipped when any installed entry starts with the version's
        /// Major.Minor.Build; for example, 4.0.30000.5 is not recorded while "4.0.30000.2" is
        /// listed. Parse failures, including versions with fewer than three parts, only log a
        /// warning.
        /// </summary>
        protected void AppendUpdateHistoryInformation(string versionStrToAppend, string installedVersions)
        {
            if (string.IsNullOrEmpty(versionStrToAppend))
            {
                return;
            }

            try
            {
                var version = new Version(versionStrToAppend);
                var versionToAppendNoRevisionStr = new Version(version.Major, version.Minor, version.Build).ToString();
                string[] installedImageList = installedVersions.Split(',');
                if (installedImageList.Any(ver => ver.StartsWith(versionToAppendNoRevisionStr)) == false)
                {
                    IPackageInstallationInfo installationInfo = GetInstallationInfo();

                    // Stamped with local time. ActionDate uses the current culture's short date
                    // and time patterns, while Build is formatted invariantly.
                    DateTime now = DateTime.Now;
                    var newVersionFileFullName = new UpdateNode
                    {
                        Action = "Uninstall",

                        ActionDate = string.Format("{0:d} {1:t}", now, now),
                        Build = version.Build.ToString(CultureInfo.InvariantCulture),

                        InstallMethod = installationInfo.InstallMethod,
                        Name = "Solneto Eikon",
                        Type = "Full Package",
                        Version = versionToAppendNoRevisionStr
                    };
                    installationInfo.UpdateHistoryList.Add(newVersionFileFullName);
                }
            }
            catch (Exception)
            {
                ObjectProvider.GetInstance<ILogger>().Warning("Failed to append product version {0} in ", versionStrToAppend);
            }
        }
        #endregion
    }
}
