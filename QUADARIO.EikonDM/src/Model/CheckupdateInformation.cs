using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Outcome of a check-update run as passed to the UI. Unset flags default to false.
    /// </summary>
    public class CheckupdateInformation
	{
		/// <summary>
		/// There is NO update for EikonDM.
		/// </summary>
		public bool IsNoUpdate { get; set; }

		/// <summary>
		/// The installation files needed for EikonDM update is completely downloaded.
		/// </summary>
		public bool IsDownloadCompleted { get; set; }
		/// <summary>
		/// Has no doc comment; it shows that a download stopped before completion.
		/// </summary>
		public bool IsDownloadStopped { get; set; }
        /// <summary>
        /// the EikonDM core package is required to install specific products or add-on.
        /// </summary>
        public bool IsRequireCorePackage { get; set; }
		/// <summary>
		///  File path for Eikon core .eik.
		/// </summary>
		public string CoreEikFilePath { get; set; }
        
        /// <summary>
        /// Holds the raw return code; zero-or-not meaning is not decided in this class.
        /// </summary>
        public int ReturnCode { get; set; }

        public UpgradeBlockedByState UpgradeBlockedByState { get; set; }
    }
}
