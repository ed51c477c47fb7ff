/*
 * Groups product and uninstall details as plain settable properties with no validation; unset
 * strings stay null and IsPerMachine defaults to false.
 */
namespace QUADARIO.EikonDM.Tools.Reg
{
    public class RegFileArguments
    {
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public string ParentInstallDir { get; set; }
        public string InstallDir { get; set; }
        public string ProductVersion { get; set; }
        public bool IsPerMachine { get; set; }
        public string AddOnStringID { get; set; }
        public string HelpLink { get; set; }
        public string Publisher { get; set; }
        public string UninstallString { get; set; }
        public string URLInfoAbout { get; set; }
        public string Comments { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// Held as a string, not a bool, so callers supply its text form.
        /// </summary>
        public string NoRemove { get; set; }
    }
}
