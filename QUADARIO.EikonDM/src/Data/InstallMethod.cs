/*
 * Classifies how the current install came about and maps the result to display text.
 * SetInstallMethod checks the _calledByCheckUpdate parameter first, then reads either the
 * pending-update XML or an install workflow file. A rollback version there wins, then a "Web
 * Install" method, and anything else counts as a direct install.
 * GetInstallationMethodFromUpdateHistory instead reads the product's update history and takes the
 * method of the latest "install" entry for the current version. GetDisplayMessage produces the
 * same strings that the workflow and history files use.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using System;
using System.Linq;

namespace QUADARIO.EikonDM.Data
{
    /// <summary>
    /// This class determines the installation method and provides its displayed message.
    /// </summary>
    public class InstallMethod : IInstallMethod
    {
        /// <summary>
        /// Gets and sets the installation method
        /// </summary>
        public InstallationMethod InstallationMethod { get; set; }

        /// <summary>
        /// Gets the displayed message for this class.  If the installation method is web install then it will return the relevant message
        /// and so on
        /// </summary>
        /// <returns></returns>
        public string GetDisplayMessage()
        {
            ObjectProvider.GetInstance<ILogger>().Trace("Get Installation Method " + InstallationMethod);

            // Unknown has no case of its own and falls to the default, so it displays as "Direct
            // Install".
            switch (InstallationMethod)
            {
                case InstallationMethod.WebInstall:
                    return "Web Install";
                case InstallationMethod.AutomaticUpdate:
                    return "Automatic Update";
                case InstallationMethod.Rollback:
                    return "Rollback";
                default:
                    return "Direct Install";
            }
        }

        /// <summary>
        /// Sets InstallationMethod as a side effect and returns nothing. On any exception it only
        /// traces the message and keeps the previous value.
        /// </summary>
        public void SetInstallMethod(string installWorkflowPath)
        {
            try
            {
                IParameters theIParameters = ObjectProvider.GetInstance<IParameters>();
                string calledByCheckUpdadeString = theIParameters.GetValue("_calledByCheckUpdate");
                // Exactly "1" marks a run started by the update check, and it takes priority over
                // anything in the files.
                if (calledByCheckUpdadeString == "1")
                {
                    InstallationMethod = InstallationMethod.AutomaticUpdate;
                }
                else
                {
                    string rollbackVersion = string.Empty;
                    string installMethod = string.Empty;

                    string pendingUpdateXmlPath = ObjectProvider.GetInstance<IProductManager>().GetPendingUpdateXmlPath();
                    // The file is read as pending-update XML only when its path equals the
                    // product's pending-update path, ignoring case; any other path is loaded as an
                    // install workflow.
                    if (string.Compare(pendingUpdateXmlPath, installWorkflowPath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //read as pending update xml
                        IXmlSerializer theIXmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                        PendingUpdateXml pendingUpdateXml;
                        // If loading fails, both values stay empty, and the run is classed as
                        // DirectInstall below.
                        if (theIXmlSerializer.TryLoad(installWorkflowPath, out pendingUpdateXml))
                        {
                            installMethod = pendingUpdateXml.Install.InstallMethod;
                            rollbackVersion = pendingUpdateXml.Install.RollbackVersion;
                        }
                    }
                    else
                    {                    
                        InstallWorkflow theInstallWorkflow = InstallWorkflow.Get(installWorkflowPath);
                        installMethod = theInstallWorkflow.InstallMethod;
                        rollbackVersion = theInstallWorkflow.RollbackVersion;
                    }
                    // Any non-empty rollback version means Rollback, whatever the install method
                    // says.
                    if (!string.IsNullOrEmpty(rollbackVersion))
                    {
                        InstallationMethod = InstallationMethod.Rollback;
                    }
                    else
                    {
                        // Example: "web install" in any letter case gives WebInstall, while
                        // "Automatic Update" or an empty value gives DirectInstall.
                        InstallationMethod = string.Compare(installMethod, "Web Install", StringComparison.OrdinalIgnoreCase) == 0
                                                ? InstallationMethod.WebInstall : InstallationMethod.DirectInstall;
                    }
                }
                ObjectProvider.GetInstance<ILogger>().Trace("Set Installation Method: " + InstallationMethod);
            }
            catch (Exception ex)
            {
                ObjectProvider.GetInstance<ILogger>().Trace("Set Installation Method, unexpected error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns Unknown when no entry matches, the stored text is not recognised, or any step
        /// throws.
        /// </summary>
        public InstallationMethod GetInstallationMethodFromUpdateHistory()
        {

            using (BlocLog blocLog = new BlocLog("InstallMethod.GetInstallationMethodFromUpdateHistory"))
            {
                try
                {
                    IInstallInfo productInstallInfo = ObjectProvider.GetInstance<IProductManager>().GetInstallInfo();                                           

                    UpdateHistoryXml theUpdateHistoryXml = productInstallInfo.UpdateHistoryXml;
                    
                    // Entries must match the current version string exactly and have an "install"
                    // action, ignoring case; other actions are skipped.
                    UpdateNode[] nodes = theUpdateHistoryXml.Updates.Where(node => node.Version == productInstallInfo.Current.Version && string.Compare(node.Action, "install", StringComparison.OrdinalIgnoreCase) == 0).ToArray();

                    if (nodes.Length == 0)
                    {
                        return InstallationMethod.Unknown;
                    }
                    string installMethodString;
                    if (nodes.Length == 1)
                    {
                        installMethodString = nodes.Last().InstallMethod;
                    }
                    else
                    {
                        try
                        {
                            //If more than 1 install with this version startlevel, reinstall, keep installationMethod with most recent installation
                            var orderedNodes = nodes.OrderBy(node => DateTime.Parse(node.ActionDate));
                            installMethodString = orderedNodes.Last().InstallMethod;
                        }
                        catch (Exception)
                        {
                            ObjectProvider.GetInstance<ILogger>().Trace("Unable to convert string to date time.");
                            // When the dates cannot be parsed, the entry that comes last in file
                            // order is used.
                            installMethodString = nodes.Last().InstallMethod;
                        }
                    }

                    InstallationMethod installMethodValue;
                    // Matching here is case-sensitive, so only the exact strings GetDisplayMessage
                    // produces are recognised; "web install" maps to Unknown.
                    switch (installMethodString)
                    {
                        case "Direct Install":
                            installMethodValue = InstallationMethod.DirectInstall;
                            break;

                        case "Automatic Update":
                            installMethodValue = InstallationMethod.AutomaticUpdate;
                            break;
                        case "Rollback":
                            installMethodValue = InstallationMethod.Rollback;
                            break;
                        case "Web Install":
                            installMethodValue = InstallationMethod.WebInstall;
                            break;
                        default:
                            installMethodValue = InstallationMethod.Unknown;
                            break;
                    }

                    ObjectProvider.GetInstance<ILogger>().Trace("Installation Method : " + installMethodValue);
                    return installMethodValue;
                }
                catch (Exception)
                {
                    return InstallationMethod.Unknown;
                }
            }
        }
    }

}
