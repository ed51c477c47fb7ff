/*
 * Mutable state of one package installation, read and written across installer steps: the workflow
 * source, target paths, install type and Citrix mode, step counters, pending flags, package and
 * workflow lists, the update history, and rollback and runtime-copy choices.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    interface IPackageInstallationInfo
    {
        IDirectWorkflowInfo DirectWorkflow { get; set; }
        EikonPath4X Path { get; set; }
        bool UseMsi { get; set; }
        string InstallType { get; set; }
        string CitrixMode { get; set; }
        int TotalStep { get; set; }
        int CurrentStep { get; set; }
        bool IsPendingInstall { get; set; }
        string InstallMethod { get; set; }
        EikInfoList EikInfos { get; set; }
        string ExcelTarget { get; set; }
        string TargetVersion { get; set; }
        InstallWorkflowList InstallWorkflowsInfos { get; set; }
        bool IsOnePendingElement { get; set; }

        bool SupportUseMsi { get; set; }
        bool IsRequiredCopy2013Runtime { get; set; }
        bool IsRequiredDelete2013Runtime { get; set; }
        bool RemoveBackupWhenRollback { get; set; }
        /// <summary>
        /// Get-only, so callers add to or clear this list in place and cannot swap in a new one.
        /// </summary>
        List<UpdateNode> UpdateHistoryList { get; }
        string ToBeRemovedVersion { get; set; }
        InstallComponent TargetUninstallAddon { get; set; }

    }
}
