using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Model
{
	/// <summary>
	/// Results of an install or switch step passed back to the UI.
	/// </summary>
	public class InstallationInformation
	{
		/// <summary>
		/// Holds package names as one string, not a list.
		/// </summary>
		public string AllEikFilesName { get; set; }

        /// <summary>
        /// which eik file failed to extract.
        /// </summary>
        public string FailedToExtractFileNames { get; set; }

		public bool IsSwitch { get; set; }

        public bool IsSwitchLater { get; set; }

		/// <summary>
		/// Holds blocking process names in one string; compare SwitchData.BlockingProcesses, which
		/// is comma-separated.
		/// </summary>
		public string BlockingProcesses { get; set; }

		public int ReturnCode { get; set; }

        /// <summary>
        /// file path to msi log file
        /// </summary>
        public string MsiLogFilePath { get; set; }

        public bool IsApplyMst { get; set; }

        public string EikonVersion { get; set; }
        /// <summary>
        /// file path to execute batch file.
        /// </summary>
        public string BatFilePath { get; set; }

        /// <summary>
        /// SmallEikonDM file path
        /// </summary>
        public string SmallEikonDMFilePath { get; set; }
        /// <summary>
        /// True,install product, false, install add-on.
        /// </summary>
        public bool IsProductToInstall { get; set; }

        public UpgradeBlockedByState UpgradeBlockedByState { get; set; }
    }
}
