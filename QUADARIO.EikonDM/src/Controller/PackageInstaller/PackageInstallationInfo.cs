/*
 * Carries the mutable state of one package installation as a set of properties behind
 * IPackageInstallationInfo. The constructor makes the four members holding collections or nested
 * info non-null, and every other property starts at its default of false, 0 or null until it is
 * set.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    /// <summary>
    ///     Holds information regarding current package installation process.
    /// </summary>
    class PackageInstallationInfo : IPackageInstallationInfo
    {
        /// <summary>
        /// Only EikInfos, UpdateHistoryList, DirectWorkflow and InstallWorkflowsInfos are created
        /// here, so code that reads Path, TargetUninstallAddon or any string property must allow
        /// for null.
        /// </summary>
        public PackageInstallationInfo()
        {
            EikInfos = new EikInfoList();
            UpdateHistoryList = new List<UpdateNode>();
            DirectWorkflow = new DirectWorkflowInfo();
            InstallWorkflowsInfos = new InstallWorkflowList();
        }

        /// <summary>
        /// The property is settable, so the DirectWorkflowInfo created in the constructor can be
        /// replaced, including by null.
        /// </summary>
        public IDirectWorkflowInfo DirectWorkflow { get; set; }
        public bool IsRequiredDelete2013Runtime { get; set; }

        public bool RemoveBackupWhenRollback { get; set; }

        /// <summary>
        /// The private setter lets outside code change the list's contents but not swap the list
        /// itself, so the instance made in the constructor is kept.
        /// </summary>
        public List<UpdateNode> UpdateHistoryList { get; private set; }
        /// <summary>
        /// Both counters start at 0, and nothing here keeps CurrentStep within TotalStep.
        /// </summary>
        public int TotalStep { get; set; }
        public int CurrentStep { get; set; }
        public bool IsPendingInstall { get; set; }
        /// <summary>
        /// UseMsi and SupportUseMsi are separate flags, and this class enforces no link between
        /// them.
        /// </summary>
        public bool UseMsi { get; set; }
        public InstallWorkflowList InstallWorkflowsInfos { get; set; }
        public bool IsOnePendingElement { get; set; }
        public bool IsRequiredCopy2013Runtime { get; set; }
        public bool SupportUseMsi { get; set; }
        public string InstallType { get; set; }
        public string ExcelTarget { get; set; }
        public string CitrixMode { get; set; }
        public string InstallMethod { get; set; }
        public string TargetVersion { get; set; }
        public string ToBeRemovedVersion { get; set; }
        public global::QUADARIO.EikonDM.Data.Component.InstallComponent TargetUninstallAddon { get; set; }

        public global::QUADARIO.EikonDM.Data.EikonPath4X Path { get; set; }
        public EikInfoList EikInfos { get; set; }
    }

}
