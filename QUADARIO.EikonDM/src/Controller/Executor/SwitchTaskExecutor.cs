/*
 * Switches the installation from the current product to the target product and then records the
 * result in the shared root XML held by the install info. The current product is uninstalled and
 * the target installed. The target's XML files are saved to its paths, and again to the Bin64
 * folder when that folder exists. The root XML's version fields and folder list are then rebuilt,
 * saved and copied to the data folder. Last, the backup's folders are removed and the pending
 * workflow files are deleted. Steps run in a fixed order, and each step reads state that the
 * earlier ones set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.Executor
{
    internal class SwitchTaskExecutor : InstallWorkflowTaskExecutor
    {
        private readonly IFile _fileTool;
        private readonly IPath _pathTool;
        private readonly IXmlSerializer _xmlSerializer;

        /// <summary>
        /// The install info is required, and its EikonRootXml is changed in place. Current and
        /// backup may be null. Several checks compare current, target and backup by reference, so
        /// passing the same instance twice changes which branches run.
        /// </summary>
        private readonly IInstallInfo _installInfo;
        private readonly Product _target;
        private readonly Product _current;
        private readonly Product _backup;

        internal SwitchTaskExecutor(IInstallInfo installInfo, Product target, Product current = null, Product backup = null)
        {
            if (installInfo == null)
            {
                throw new ArgumentNullException("installInfo");
            }

            this._fileTool = Factory.ObjectProvider.GetInstance<IFile>();
            this._pathTool = Factory.ObjectProvider.GetInstance<IPath>();
            this._xmlSerializer = Factory.ObjectProvider.GetInstance<IXmlSerializer>();

            this._installInfo = installInfo;

            this._target = target;
            this._current = current;
            this._backup = backup;
        }

        /// <summary>
        /// Returns 0 on success and -2 when a step fails. If the current product's UnInstall fails,
        /// its own code is returned. When current and backup are the same instance, or both are
        /// null, a failed install or save only sets -2, and the remaining steps still run.
        /// </summary>
        public override int Execute()
        {
            int ret = 0;

            bool sameComponent = true;
            // With no current product there is nothing to uninstall, so sameComponent stays true.
            if (this._current != null)
            {
                if (this._current.CoreComponent.StringId == null)
                {
                    return -2;
                }

                // The core component ids are compared without regard to case, so "Core" and "CORE"
                // count as the same. Later, this flag decides whether an uninstall history entry
                // is written for the backup.
                sameComponent = this._current.CoreComponent.StringId.Equals(this._target.CoreComponent.StringId, StringComparison.OrdinalIgnoreCase);

                ret = this._current.UnInstall();
                if (ret != 0)
                {
                    return ret;
                }
            }

            if (this._target.Install() != 0)
            {
                ret = -2;

                if (this._current != this._backup)
                {
                    return ret;
                }
            }

            if (!this._xmlSerializer.Save(this._target.Info.Paths.EikonExeXmlFile, this._target.EikonExeXml) ||
                !this._xmlSerializer.Save(this._target.Info.Paths.EikonXmlFile, this._target.EikonXml) ||
                !this._xmlSerializer.Save(this._target.Info.Paths.EikonRootXmlLocationXmlFile, this._target.EikonRootLocationXml) ||
                !this._xmlSerializer.Save(this._target.Info.Paths.TrdLocationXmlFile, this._target.TrdLocationXml))
            {
                ret = -2;

                if (this._current != this._backup)
                {
                    return ret;
                }
            }

            // The three Bin64 copies are written only when that folder exists. They reuse the same
            // objects as the main files, but the exe XML is not copied there.
            if (this._pathTool.Exist(this._target.Info.Paths.Bin64Folder))
            {
                if (!this._xmlSerializer.Save(this._pathTool.Combine(this._target.Info.Paths.Bin64Folder, "Eikon.xml"), this._target.EikonXml) ||
                    !this._xmlSerializer.Save(this._pathTool.Combine(this._target.Info.Paths.Bin64Folder, "EikonRootXMLLocation.xml"), this._target.EikonRootLocationXml) ||
                    !this._xmlSerializer.Save(this._pathTool.Combine(this._target.Info.Paths.Bin64Folder, "TRD_location.xml"), this._target.TrdLocationXml))
                {
                    ret = -2;

                    if (this._current != this._backup)
                    {
                        return ret;
                    }
                }
            }

            // Clearing the prepared version means the saved root XML no longer names a pending
            // prepared build.
            this._installInfo.EikonRootXml.PreparedVersion = null;

            // Both versions are listed only when a separate current product exists. For example,
            // target "4.10.0" and current "4.9.0" give InstalledVersions "4.10.0,4.9.0" and
            // HighestVersion "4.10.0". Version strings that are equal collapse to one entry.
            if (this._current != null && this._current != this._backup)
            {
                if (this._target.Info.Version == this._current.Info.Version)
                {
                    this._installInfo.EikonRootXml.InstalledVersions = this._target.Info.Version;
                    this._installInfo.EikonRootXml.HighestVersion = this._target.Info.Version;
                }
                else
                {
                    this._installInfo.EikonRootXml.InstalledVersions = this._target.Info.Version + "," + this._current.Info.Version;
                    // Version parts are compared numerically, so "4.10.0" sorts above "4.9.0".
                    string highestVersion = Utilities.SystemUtilities.CompareVersion(this._current.Info.Version, this._target.Info.Version) < 0 ? this._target.Info.Version : this._current.Info.Version;
                    this._installInfo.EikonRootXml.HighestVersion = highestVersion;
                }
            }
            else
            {
                this._installInfo.EikonRootXml.InstalledVersions = this._target.Info.Version;
                this._installInfo.EikonRootXml.HighestVersion = this._target.Info.Version;
            }

            this._installInfo.EikonRootXml.CurrentVersion = this._target.Info.Version;
            this._installInfo.EikonRootXml.EikonXmlLocation = this._target.Info.Paths.EikonXmlFile;
            this._installInfo.EikonRootXml.EikonExeLocation = this._target.Info.Paths.EikonExeFile;

            // The folder list is copied into a new list, so edits happen on the copy. A null
            // Folders array starts as an empty list.
            List<EikonRootFolderNode> folders = new List<EikonRootFolderNode>();
            if (this._installInfo.EikonRootXml.Folders != null)
            {
                folders.AddRange(this._installInfo.EikonRootXml.Folders);
            }

            // For example, existing folders [A, B], backup A, current B and target C give [B, C].
            // A is removed, B is kept, and C is added. Entries already present are not duplicated.
            if (this._target != this._backup)
            {
                if (this._backup != null)
                {
                    EikonRootFolderNode removeFolder = folders.FirstOrDefault(f => f.Name == this._backup.Info.InstallName);
                    if (removeFolder != null)
                    {
                        folders.Remove(removeFolder);
                    }
                }

                if (this._current != null && this._current != this._backup)
                {
                    EikonRootFolderNode folder = folders.FirstOrDefault(f => f.Name == this._current.Info.InstallName);
                    if (folder == null)
                    {
                        folders.Add(new EikonRootFolderNode
                        {
                            Name = this._current.Info.InstallName,
                            Version = this._current.Info.Version
                        });
                    }
                }

                {
                    EikonRootFolderNode folder = folders.FirstOrDefault(f => f.Name == this._target.Info.InstallName);
                    if (folder == null)
                    {
                        folders.Add(new EikonRootFolderNode
                        {
                            Name = this._target.Info.InstallName,
                            Version = this._target.Info.Version
                        });
                    }
                }

                this._installInfo.EikonRootXml.Folders = folders.ToArray();
            }

            // For targets below "4.0.23000", entries whose name equals their version are
            // dropped; an emptied list is saved as null so the element is left out.
            if (this._current == this._backup && Utilities.SystemUtilities.CompareVersion(this._target.Info.Version, "4.0.23000") < 0)
            {
                EikonRootFolderNode[] invalidFolders = folders.Where(f => f.Name == f.Version).ToArray();
                foreach (EikonRootFolderNode folder in invalidFolders)
                {
                    folders.Remove(folder);
                }

                this._installInfo.EikonRootXml.Folders = (folders.Count > 0 ? folders.ToArray() : null);
            }

            // The root XML is saved only after every field and the folder list above are set, so
            // the saved file holds the full switched state.
            if (!this._xmlSerializer.Save(this._target.Info.Paths.EikonRootXmlFile, this._installInfo.EikonRootXml))
            {
                ret = -2;

                if (this._current != this._backup)
                {
                    return ret;
                }
            }

            // This copy runs even when earlier saves failed, and it overwrites any existing file
            // at that location.
            string dofFile = this._pathTool.Combine(this._target.Info.Paths.EikonDataFolder, "Setup", "Root.XML", "EikonRoot.xml");
            this._fileTool.Copy(this._target.Info.Paths.EikonRootXmlFile, dofFile, true);

            // The backup is discarded only when it is a distinct, non-null product. The history
            // entry is written before the folders are deleted, because it reads the backup's
            // component data.
            if (this._target != this._backup && this._backup != null)
            {
                if (!sameComponent)
                {
                    this._backup.UpdateHistory("Uninstall", "Full Package", this._backup.CoreComponent.Name, this._backup.CoreComponent.Version, this._backup.CoreComponent.BuildNumber);
                }

                this._pathTool.ForceDelete(this._backup.Info.Paths.EikonDataFolder);
                this._pathTool.ForceDelete(this._backup.Info.Paths.InstallFolder);
            }

            // These pending workflow and override files are deleted whatever the value of ret, so
            // a later run does not pick them up again.
            this._fileTool.Delete(this._pathTool.Combine(this._target.Info.Paths.EikonDataRootFolder, "PendingInstallWorkflow.xml"));
            this._fileTool.Delete(this._pathTool.Combine(this._target.Info.Paths.EikonDataRootFolder, "ToBeRemoved.xml"));
            this._fileTool.Delete(this._pathTool.Combine(this._target.Info.Paths.EikonDataRootFolder, "PendingUpdates.xml"));
            this._fileTool.Delete(this._pathTool.Combine(this._target.Info.Paths.InstallRootFolder, "OverrideEikon.exe.xml"));

            return ret;
        }
    }
}
